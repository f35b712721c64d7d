/*
 * Common event payload that HistoryEvent and MonitorEvent extend with an indicator, a type or
 * status, and a description. Under DataContract inheritance, the serializer writes these base
 * members before a derived type's own members. Compared with Event, most counters, dates and flags
 * here are nullable. It also adds IsMuted, EntityId, EventId, EventThreshold and
 * AnomalyDetectionDetails.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.CentralManagement.Data;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class OutgoingEvent
    {
        [DataMember]
        public string AccountName { get; set; }

        /// <summary>
        /// Optional on the wire, so a message without it deserializes to BackupAccount, 0.
        /// </summary>
        [DataMember(IsRequired = false)]
        public AccountType AccountType { get; set; }

        /// <summary>
        /// Name of the system (remote machine or DPX) that produced DataProtectionBackupEvent.
        /// </summary>
        [DataMember]
        public string SystemName { get; set; }

        [DataMember(IsRequired = false)]
        public string SystemId { get; set; }

        /// <summary>
        /// Client date on the remote point when the event was produced.
        /// </summary>
        [DataMember]
        public DateTime? ClientDate { get; set; }

        /// <summary>
        /// Is true if the backup was triggered at time set at the job (and false if backup was started by user).
        /// </summary>
        [DataMember]
        public bool? IsScheduled { get; set; }

        /// <summary>
        /// Not nullable, unlike IsScheduled above, so an event without it reads as false.
        /// </summary>
        [DataMember]
        public bool IsMuted { get; set; }

        /// <summary>
        /// From here on the counters are nullable, so null means not supplied while 0 is a real
        /// zero. Event's matching counters are plain long and cannot tell these apart.
        /// </summary>
        [DataMember]
        public long? TotalFilesCount { get; set; }

        [DataMember]
        public long? TotalFilesSize { get; set; }

        [DataMember]
        public long? ErrorFilesCount { get; set; }

        [DataMember]
        public long? ErrorFilesSize { get; set; }

        [DataMember]
        public long? UploadedFilesCount { get; set; }

        [DataMember]
        public long? UploadedFilesSize { get; set; }

        [DataMember]
        public long? UnchangedFilesCount { get; set; }

        [DataMember]
        public long? UnchangedFilesSize { get; set; }

        [DataMember]
        public long? BackupDuration { get; set; }

        [DataMember]
        public EventBackupType EventBackupType { get; set; }

        [DataMember]
        public string ClientVersion { get; set; }

        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public int? Progress { get; set; }

        [DataMember]
        public string JobName { get; set; }

        [DataMember]
        public string BackupSummary { get; set; }

        /// <summary>
        /// Named FileLevelErrorDetails here but FileLevelErrorsDetails in Event, so the serialized
        /// element names of the two contracts differ.
        /// </summary>
        [DataMember]
        public FileLevelErrorDetails[] FileLevelErrorDetails { get; set; }

        [DataMember]
        public AnomalyDetectionDetails AnomalyDetectionDetails { get; set; }

        [DataMember]
        public int? EventThreshold { get; set; }

        [DataMember]
        public long EventId { get; set; }

        [DataMember]
        public string BackupId { get; set; }

        [DataMember]
        public long? ModifiedFilesCount { get; set; }

        [DataMember]
        public long? ModifiedFilesSize { get; set; }
    }
}
