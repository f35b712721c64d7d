/*
 * Day-aggregated history events with a TotalRecords count sent separately from the list's own
 * length.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class DayAggregatedHistoryEvents
    {
        [DataMember]
        public List<DayAggregatedHistoryEvent> AggregatedHistoryEvents { get; set; }
        [DataMember]
        public int TotalRecords { get; set; }
    }
}
