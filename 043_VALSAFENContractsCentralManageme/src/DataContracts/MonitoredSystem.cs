/*
 * Defines serializable data contracts for one monitored system: an indicator level and a status,
 * account and system names, a client event time, a description, and optional backup statistics
 * given as paired file counts and sizes.
 */
namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    using System;
    using System.Runtime.Serialization;

    [DataContract()]
    public class MonitoredSystem
    {
        /// <summary>
        /// Ok is the enum's first member and so its default, so an instance whose Indicator is
        /// never set reports Ok.
        /// </summary>
        [DataMember()]
        public MonitorIndicator Indicator { get; set; }

        /// <summary>
        /// Likewise, Status defaults to Uploading when never assigned.
        /// </summary>
        [DataMember()]
        public MonitorStatus Status { get; set; }

        [DataMember()]
        public string AccountName { get; set; }

        [DataMember()]
        public string SystemName { get; set; }

        /// <summary>
        /// Not nullable, so an unset value serializes as DateTime.MinValue rather than being
        /// absent.
        /// </summary>
        [DataMember()]
        public DateTime LastEventClientDate { get; set; }

        [DataMember()]
        public string Description { get; set; }

        [DataMember()]
        public bool? IsScheduled { get; set; }

        /// <summary>
        /// These nullable statistics keep null, meaning not reported, distinct from zero.
        /// </summary>
        [DataMember()]
        public long? BackupDuration { get; set; }

        [DataMember()]
        public long? TotalFilesCount { get; set; }

        [DataMember()]
        public long? TotalFilesSize { get; set; }

        [DataMember()]
        public long? UploadedFilesCount { get; set; }

        [DataMember()]
        public long? UploadedFilesSize { get; set; }

        [DataMember()]
        public long? ErrorFilesCount { get; set; }

        [DataMember()]
        public long? ErrorFilesSize { get; set; }

        [DataMember()]
        public long? UnchangedFilesCount { get; set; }

        [DataMember()]
        public long? UnchangedFilesSize { get; set; }

        [DataMember()]
        public bool? IsSystemNotification { get; set; }
    }

    [DataContract()]
    public enum MonitorIndicator
    {
        /// <summary>
        /// Without an explicit Value, each member is serialized by its name.
        /// </summary>
        [EnumMember()]
        Ok,

        [EnumMember()]
        Warning,

        [EnumMember()]
        Error
    }

    [DataContract()]
    public enum MonitorStatus
    {
        [EnumMember()]
        Uploading,

        [EnumMember()]
        Canceled,

        [EnumMember()]
        Failed,

        [EnumMember()]
        Completed
    }
}
