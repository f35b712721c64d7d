/*
 * One backup entry for a monitored device: the indicator, backup type, status and event type as
 * strings, plus the job name, description, last client backup date, a day threshold and an
 * optional HistoryEventId.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class MonitoringBackup
    {
        [DataMember] 
        public string EventIndicator { get; set; }

        [DataMember]
        public string EventBackupType { get; set; }
		
        [DataMember]
        public string EventStatus { get; set; }

        [DataMember]
        public string JobName { get; set; }

        [DataMember]
        public string EventType { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		public DateTime LastBackupClientDate { get; set; }

		[DataMember]
		public int ThresholdDays { get; set; }

		[DataMember]
		public long? HistoryEventId { get; set; }
	}
}
