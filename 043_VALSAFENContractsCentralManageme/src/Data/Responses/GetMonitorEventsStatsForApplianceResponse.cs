/*
 * Response listing ApplianceEventStat entries, each with an appliance Guid and its OK, warning and
 * error event counts.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using VALSAFEN.Contracts.CentralManagement.Data.EventsStats;

namespace VALSAFEN.Contracts.CentralManagement.Data.Responses
{
    [DataContract]
    public class GetMonitorEventsStatsForApplianceResponse
    {
        [DataMember]
        public List<ApplianceEventStat> ApplianceEventStats { get; set; }
    }
}
