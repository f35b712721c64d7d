/*
 * Request for one registered appliance by Guid; deserialization fails if ApplianceId is missing.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.ApplianceService.Requests
{
    [DataContract]
    public class GetRegisteredApplianceRequest
    {
        [DataMember(IsRequired = true)]
        public Guid ApplianceId { get; set; }
    }
}
