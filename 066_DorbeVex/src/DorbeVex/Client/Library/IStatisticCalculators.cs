/*
 * Describes the statistics of a backup run: a disposable base interface exposes outcome flags, the
 * exception, per-category file counts and sizes, failed and warning item groupings and progress,
 * and takes new failures through AddFail. Two derived interfaces add members for retention-policy
 * deletions and for database backups, so code written against the base interface can work with
 * either.
 */
using System;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.FileFolderPolicy;
using DorbeVex.Client.Library.Core.Statistics;
using DorbeVex.Client.Library.Events.FileFolder;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library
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
        long UploadedFilesSizeTransfered { get; }

        long UnchangedFilesCount { get; }
        long UnchangedFilesSize { get; }
        long FailedFilesCount { get; }
        long FailedFilesSize { get; }

        /// <summary>
        /// The top parameter defaults to int.MaxValue, so a caller that passes nothing sets no
        /// practical limit on how many groups come back; each group pairs a string with a list of
        /// strings.
        /// </summary>
        Tuple<string, List<string>>[] GetFailedFileGroups(int top = int.MaxValue);
        Tuple<string, List<string>>[] GetWarningFileGroups(int top = int.MaxValue);
        IEnumerable<KeyValuePair<string, FailedItemsDetails>> GetFailedFilesDetails();
        IEnumerable<KeyValuePair<string, FailedItemsDetails>> GetWarningFilesDetails();
        bool HasErrors { get; }
        bool HasWarnings { get; }

        long TotalFilesCount { get; }
        long TotalFilesSize { get; }
        /// <summary>
        /// Unlike every other property here, these two have setters, so the backup set totals can
        /// be assigned from outside the implementation.
        /// </summary>
        long BackupsetFilesCount  { get; set; }
        long BackupsetFilesSize { get; set; }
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
    }

    public interface IOnlineBackupStatistics : IBackupStatistics
    {
        long FilesUnderRetentionPolicyCount { get; }
        long FilesUnderRetentionPolicySize { get; }
        List<FileRetentionPolicyInfo> GetFilesToDelete();
        List<KeyValuePair<string, FileDeletedByRetentionPolicyLocation>> GetDeletedFiles();
    }

    public interface IDatabaseBackupStatistics : IBackupStatistics
    {
        long FailedDatabaseCount { get; }
        long FailedDatabaseSize { get; }
        int UnavailableDatabasesCount { get; }
    }
}
