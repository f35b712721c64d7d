/*
 * A monitor entry: OutgoingEvent's data plus severity, a MonitorEventStatus and a description.
 * IsSystemNotification and LastBackupCompleteDate are nullable, so null means not supplied.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class MonitorEvent: OutgoingEvent
    {
        [DataMember]
        public EventIndicator Indicator { get; set; }

        [DataMember]
        public MonitorEventStatus Status { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool? IsSystemNotification { get; set; }

        [DataMember]
        public DateTimeOffset? LastBackupCompleteDate { get; set; }
    }
}
