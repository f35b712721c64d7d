/*
 * Lists the appliance ids whose summaries are requested; the list element must be present.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.ApplianceService.Requests
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetAppliancesSummariesRequest
    {
        [DataMember(IsRequired = true)]
        public List<Guid> AppliancesIds { get; set; }
    }
}
