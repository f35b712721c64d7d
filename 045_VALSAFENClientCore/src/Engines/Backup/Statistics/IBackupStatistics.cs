using System;
using System.Collections.Generic;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines.Backup.Statistics
{
    /// <summary>
    /// Удобная фабрика: класс типа этой интеефейса получает уведомления о
    /// происходящем во время бэкапа и составляет текстовый отчет
    /// если не проходить контроллерами и не смотреть за их повдением, 
    /// то эта штуковинка сама не стал бы ничего отслеживать,
    /// поэтому она считается фабрикой.
    /// единственное исключение - это событие Backup Canceled по вполне очевидной причине.
    /// </summary>
    public interface IBackupStatistics : IDisposable
    {
        DateTime DateCreated { get; }
        bool IsBackupCanceled { get; }
        bool IsBackupFailed { get; }

        bool IsPolicyApplied { get; }

        Exception Exception { get; }
        long UploadedFilesCount { get; }

        long UploadedFilesSize { get; }
        
        /// <summary>
        /// Bytes actually sent, which can differ from UploadedFilesSize.
        /// </summary>
        long UploadedFilesSizeTransferred { get; }

        long UnchangedFilesCount { get; }

        long UnchangedFilesSize { get; }

        long FailedFilesCount { get; }

        long FailedFilesSize { get; }

        /// <summary>
        /// top limits how many groups are returned; the default returns all.
        /// </summary>
        IReadOnlyCollection<FileGroup> GetFailedFileGroups(int top = int.MaxValue);
        IReadOnlyCollection<FileGroup> GetWarningFileGroups(int top = int.MaxValue);

        /// <summary>
        /// top limits how many failed entries are returned.
        /// </summary>
        IReadOnlyCollection<FailedItemsDetailsWithReason> GetFailedFilesDetails(int top);

        IReadOnlyCollection<FailedItemsDetailsWithReason> GetWarningFilesDetails(int top);

        bool HasErrors { get; }
        
        bool HasWarnings { get; }

        long TotalFilesCount { get; }

        long TotalFilesSize { get; }

        /// <summary>
        /// Settable because the backup set size is known only after enumeration.
        /// </summary>
        long BackupsetFilesCount { get; set; }

        long BackupsetFilesSize { get; set; }

        /// <summary>
        /// Meaningful only when IsProgressPercent is true.
        /// </summary>
        int ProgressPercent { get; }

        /// <summary>
        /// Sum of uploaded and unchanged sizes, used as progress against the backup set size.
        /// </summary>
        long UploadAndUnchangedSize { get; }

        /// <summary>
        /// Records a failure by item name with its reason for the summary.
        /// </summary>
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
