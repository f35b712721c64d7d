/*
 * Recovery events with a TotalRecords count sent separately from the list, which need not equal
 * the list's length.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class HistoryRecoveryEvents
    {
        [DataMember]
        public List<HistoryRecoveryEvent> HistoryRecoveryEventsData { get; set; }
        [DataMember]
        public int TotalRecords { get; set; }
    }
}
