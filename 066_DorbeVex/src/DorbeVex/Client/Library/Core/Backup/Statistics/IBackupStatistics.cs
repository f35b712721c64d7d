/*
 * Exposes the counters and outcome of one backup run. These cover counts and byte sizes of
 * uploaded, unchanged, failed, modified and locally protected files, the cancel, failure and
 * policy flags, grouped failure and warning details, and a progress percentage.
 * BackupsetFilesCount and BackupsetFilesSize are the only settable properties, so the backup-set
 * totals are written in from outside. AddFail is the one declared way to record an item's failure
 * with a reason. The interface extends IDisposable, so whoever holds an instance must dispose it.
 */
using System;
using System.Collections.Generic;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.Client.Library.Core.Backup.Statistics;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;

namespace DorbeVex.Client.Library.Core.Backup.Statistics
{
    public interface IBackupStatistics : IDisposable
    {
        DateTime DateCreated { get; }
        bool IsBackupCanceled { get; }
        bool IsBackupFailed { get; }
        bool IsPolicyApplied { get; }
        Exception Exception { get; }
        long UploadedFilesCount { get; }
        long UploadedFilesSize { get; }
        long UploadedFilesSizeTransferred { get; }
        long UnchangedFilesCount { get; }
        long UnchangedFilesSize { get; }
        long FailedFilesCount { get; }
        long FailedFilesSize { get; }
        /// <summary>
        /// top defaults to Int32.MaxValue, so leaving it out asks for every group. The two detail
        /// methods below have no default and need an explicit limit.
        /// </summary>
        IReadOnlyCollection<FileGroup> GetFailedFileGroups(int top = Int32.MaxValue);
        IReadOnlyCollection<FileGroup> GetWarningFileGroups(int top = Int32.MaxValue);
        IReadOnlyCollection<FailedItemsDetailsWithReason> GetFailedFilesDetails(int top);
        IReadOnlyCollection<FailedItemsDetailsWithReason> GetWarningFilesDetails(int top);
        /// <summary>
        /// HasErrors and HasWarnings are separate members from the counts, so a caller should read
        /// them directly and not work them out from FailedFilesCount.
        /// </summary>
        bool HasErrors { get; }
        bool HasWarnings { get; }
        long TotalFilesCount { get; }
        long TotalFilesSize { get; }
        long BackupsetFilesCount { get; set; }
        long BackupsetFilesSize { get; set; }

        /// <summary>
        /// Progress of files count: if backupset contains more than 0 files (TotalFilesCount > 0),
        /// returns percent represent the ratio of TotalFilesCount to BackupsetFilesCount, 
        /// otherwise (TotalFilesCount is 0)returns percent represent the ratio of UploadedFilesSizeTransferred to UploadedFilesSize.
        /// </summary>
        int ProgressPercent { get; }
        long UploadAndUnchangedSize { get; }

        void AddFail(string itemName, string reason);
        string BackupSummary { get; }
        BackupStateCounters GetCurrentState();

        long ModifiedFilesCount { get; }
        long ModifiedFilesSize { get; }
        long LocallyProtectedFilesCount { get; }
        long LocallyProtectedFilesSize { get; }
        bool IsProgressPercent { get; }
        BackupType BackupType { get; }

        string GetBackupTypeDescription();
    }
}
