/*
 * A history entry: OutgoingEvent's data plus a severity Indicator, a HistoryEventType and a
 * description.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class HistoryEvent : OutgoingEvent
    {
        [DataMember]
        public EventIndicator Indicator { get; set; }

        [DataMember]
        public HistoryEventType EventType { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
