/*
 * List of HistoryEvent with a TotalRecords count sent separately from the list's length.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class HistoryEvents
    {
        [DataMember]
        public List<HistoryEvent> HistoryEventsData { get; set; }
        [DataMember]
        public int TotalRecords { get; set; }
    }
}
