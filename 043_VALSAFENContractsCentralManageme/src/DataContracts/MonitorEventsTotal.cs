/*
 * Event count for one combination of indicator, account type and mute state; the two optional
 * members take their zero values when absent.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class MonitorEventsTotal
    {
        [DataMember]
        public EventIndicator Indicator { get; set; }
        [DataMember(IsRequired = false)]
        public AccountType AccountType { get; set; }
        [DataMember(IsRequired = false)]
        public bool IsMuted { get; set; }
        [DataMember]
        public long EventsCount { get; set; }
    }
}
