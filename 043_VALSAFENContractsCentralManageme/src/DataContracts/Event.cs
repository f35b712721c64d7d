using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    /// <summary>
    /// Incoming event carrying non-nullable counters, so a missing value reads as zero, not as
    /// unknown.
    /// </summary>
    [DataContract]
    public class Event
    {
        /// <summary>
        /// The name of account which produced the event.
        /// </summary>
        [DataMember]
        public string AccountName { get; set; }

        /// <summary>
        /// Optional on the wire; an older sender that omits it leaves the default BackupAccount
        /// (0).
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

        [DataMember]
        public EventType EventType { get; set; }

        [DataMember]
        public EventBackupType EventBackupType { get; set; }

        /// <summary>
        /// Client date on the remote point when the event was produced.
        /// </summary>
        [DataMember]
        public DateTime ClientDate { get; set; }

        /// <summary>
        /// Server date on the central management service side when the event was produced (utc time).
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime ServerDate { get; set; }

        /// <summary>
        /// Is true if the backup was triggered at time set at the job (and false if backup was started by user).
        /// </summary>
        [DataMember]
        public bool IsScheduled { get; set; }

        [DataMember]
        public long TotalFilesCount { get; set; }

        /// <summary>
        /// Backup size.
        /// </summary>
        [DataMember]
        public long TotalFilesSize { get; set; }

        [DataMember]
        public long ErrorFilesCount { get; set; }

        [DataMember]
        public long ErrorFilesSize { get; set; }

        [DataMember]
        public long UploadedFilesCount { get; set; }

        [DataMember]
        public long UploadedFilesSize { get; set; }

        [DataMember]
        public long UnchangedFilesCount { get; set; }

        [DataMember]
        public long UnchangedFilesSize { get; set; }

        [DataMember]
        public string BackupId { get; set; }

        [DataMember]
        public long BackupDuration { get; set; }

        [DataMember]
        public string ClientVersion { get; set; }

        [DataMember]
        public string JobName { get; set; }

        [DataMember]
        public string BackupSummary { get; set; }

        /// <summary>
        /// Only meaningful for BackupProgress events.
        /// </summary>
        [DataMember]
        public int Progress { get; set; }

        [DataMember]
        public FileLevelErrorDetails[] FileLevelErrorsDetails { get; set; }

        [DataMember]
        public FileLevelErrorDetails[] FileLevelWarningDetails { get; set; }

        /// <summary>
        /// Nullable so that a missing value can be told apart from a real zero count.
        /// </summary>
        [DataMember(IsRequired = false)]
        public long? ModifiedFilesCount { get; set; }

        [DataMember(IsRequired = false)]
        public long? ModifiedFilesSize { get; set; }

        /// <summary>
        /// Optional; null when the event did not come through an appliance.
        /// </summary>
        [DataMember(IsRequired = false)]
        public Guid? ApplianceId { get; set; }

        [DataMember(IsRequired = false)]
        public Guid? ScreenshotGuid { get; set; }
    }
}
