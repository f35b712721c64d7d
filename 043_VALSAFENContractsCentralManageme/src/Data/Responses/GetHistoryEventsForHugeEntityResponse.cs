/*
 * List of history events plus a sort field, a page index and two record totals; all three counts
 * are nullable, so a value can be absent rather than zero.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using System.Collections.Generic;

namespace VALSAFEN.Contracts.CentralManagement.Data.Responses
{
    [DataContract]
    public class GetHistoryEventsForHugeEntityResponse
    {
        [DataMember]
        public List<HistoryEvent> HistoryEventsData { get; set; }
        [DataMember]
        public string ActualSortField { get; set; }
        [DataMember]
        public int? ActualTotalRecords { get; set; }
        [DataMember]
        public int? TotalRecords { get; set; }
        [DataMember]
        public int? ActualPageIndex { get; set; }
    }
}
