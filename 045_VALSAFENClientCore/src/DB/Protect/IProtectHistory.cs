/*
 * Declares the contract for a store of per-path protect history records. It covers bulk delete and
 * bulk write, disposable readers and writers for access to single records, folder-based deletion,
 * loading and storing a CloudDeletedFileInfo config, and a vacuum step.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;

namespace VALSAFEN.Client.Core.DB.Protect
{
    public interface IProtectHistory
    {
        /// <summary>
        /// The toSkip argument may be null, which is its default. The vacuum flag defaults to true,
        /// so a caller that leaves it out asks for a vacuum.
        /// </summary>
        int Delete([ItemNotNull] [NotNull] IEnumerable<string> toDelete, [ItemNotNull] [CanBeNull] IEnumerable<string> toSkip = null, bool vacuum = true);
        void Write([ItemNotNull, NotNull] IEnumerable<IProtectHistoryRecord> records);
        [NotNull]
        IProtectHistoryReader OpenReader();
        int DeleteFilesInsideFolder(IEnumerable<string> folders, bool recursive, bool ignoreDeletedByPolicies, bool vacuum = true);
        [NotNull]
        IProtectHistoryWriter OpenWriter();
        CloudDeletedFileInfo LoadProtectedDbConfig();
        void StoreProtectedDbConfig(CloudDeletedFileInfo config);
        void Vacuum();
    }

    /// <summary>
    /// Readers and writers are IDisposable, so callers should dispose of them, for example with a
    /// using block.
    /// </summary>
    public interface IProtectHistoryReader : IDisposable
    {
        /// <summary>
        /// Marked CanBeNull, so callers must handle a null result for a path.
        /// </summary>
        [CanBeNull]
        IProtectHistoryRecord Read([NotNull] string path);
    }

    public interface IProtectHistoryRecord
    {
        [NotNull]
        string Path { get; }
        long Length { get; }
        long CompressedLength { get; }
        DateTime CreatedUtc { get; }
        DateTime ModifiedUtc { get; }
        DateTime BackupDateUtc { get; }
        DateTime? DeleteDate { get; set; }
        DateTime? NotificationDeletedSentOn { get; set; }
        DateTime? NotificationMoveToCloudSentOn { get; set; }
        DateTime? NotificationUnchangedSentOn { get; set; }

        [CanBeNull]
        string Hash { get; }
        long BaselineId { get; }
        string BaselineHash { get; }
        long DeltaId { get; }
    }

    public interface IProtectHistoryWriter : IDisposable
    {
        void Write(IProtectHistoryRecord historyRecord);
        int ResetMoveToCloudNotificationDate(string folder);
    }
}
