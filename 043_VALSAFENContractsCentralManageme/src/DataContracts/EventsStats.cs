using System.Collections.Generic;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    /// <summary>
    /// Statistics types with no DataContract attributes. EventsStatsInfo holds eight lists of
    /// per-device entries and a TotalBackupsRun count. Every entry type implements
    /// IDeviceNameProvider through SystemName and adds the figure it reports, such as a duration, a
    /// file count or a size.
    /// </summary>
    public class BackupsInProgressDevice : IDeviceNameProvider
    {
        public string SystemName { get; set; }
    }

    /// <summary>
    /// None of these lists is initialized here, so each one is null until it is filled.
    /// </summary>
    public class EventsStatsInfo
    {
        public List<LongestBackupDurationDevice> LongestBackupDuration { get; set; }
        public List<FewestChangedFilesDevice> FewestChangedFiles { get; set; }
        public List<MostErrorsDevice> MostErrors { get; set; }
        public List<LargestBackupSetDevice> LargestBackupSet { get; set; }
        public List<InactiveDevice> InactiveDevices { get; set; }
        /// <summary>
        /// TotalBackupsRun is the only figure in EventsStatsInfo not tied to a device.
        /// </summary>
        public long TotalBackupsRun { get; set; }
        public List<MostDailyChangesDevice> MostDailyChanges { get; set; }
        public List<BackupsInProgressDevice> BackupsInProgress { get; set; }
        public List<UploadedFilesDevice> UploadedFilesByEachDevice { get; set; }
    }

    public class FewestChangedFilesDevice : IDeviceNameProvider
    {
        public string SystemName { get; set; }
        public long UnchangedFilesCount { get; set; }
    }


    public class InactiveDevice : IDeviceNameProvider
    {
        public string SystemName { get; set; }
        /// <summary>
        /// An inactive device reports the type of its last event rather than a count.
        /// </summary>
        public HistoryEventType LastEventType { get; set; }
    }

    public class LargestBackupSetDevice : IDeviceNameProvider
    {
        public string SystemName { get; set; }
        public long TotalFilesSize { get; set; }
    }

    public class LongestBackupDurationDevice : IDeviceNameProvider
    {
        public string SystemName { get; set; }
        public long BackupDuration { get; set; }
    }

    public class MostDailyChangesDevice : IDeviceNameProvider
    {
        public string SystemName { get; set; }
        public long TotalDays { get; set; }
        public long UploadedFilesCount { get; set; }
        /// <summary>
        /// DailyChanges is a decimal stored beside TotalDays and UploadedFilesCount; nothing here
        /// computes it from them, so the code that fills the object sets all three.
        /// </summary>
        public decimal DailyChanges { get; set; }
    }

    public class MostErrorsDevice : IDeviceNameProvider
    {
        public string SystemName { get; set; }
        public long ErrorFilesCount { get; set; }
    }

    public class UploadedFilesDevice : IDeviceNameProvider
    {
        public string SystemName { get; set; }
        public long UploadedFilesCount { get; set; }
    }
}
