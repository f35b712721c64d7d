/*
 * Wraps the looked-up RegisteredAppliance; the member is optional, so a message without it yields
 * a null Appliance.
 */
using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.ApplianceService.Business;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.ApplianceService.Results
{
    [DataContract]
    public class GetRegisteredApplianceResult
    {
        [DataMember]
        public RegisteredAppliance Appliance { get; set; }
    }
}
