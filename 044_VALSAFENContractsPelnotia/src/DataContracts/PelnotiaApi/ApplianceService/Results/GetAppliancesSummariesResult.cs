/*
 * Returns a list of ApplianceSummary; each entry carries its ApplianceId, so entries can be
 * matched to the requested ids.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.ApplianceService.Results
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.ApplianceService.Business;

    [DataContract]
    public class GetAppliancesSummariesResult
    {
        [DataMember]
        public List<ApplianceSummary> AppliancesSummaries { get; set; }
    }
}
