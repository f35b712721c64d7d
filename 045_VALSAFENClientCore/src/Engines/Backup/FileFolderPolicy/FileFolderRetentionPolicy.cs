/*
 * Applies two cloud retention rules to files recorded in the local protect database: one removes
 * files left unchanged for a set number of days, the other removes files that have disappeared
 * from disk. Each rule first refreshes recovery data and selects candidate fingerprint records. It
 * then emails a warning for candidates not yet warned, and deletes from the cloud only those whose
 * warning is at least MaxDaysToSendReportBeforeFileIsDeleted days old. Deletion maps each file to
 * a unit of this machine's recovery system, runs a delete processor, then purges the protect
 * database and local backup. Progress and failures are raised as Info and Warn events on the
 * session bus, and static methods clear the stored marks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Backup.Caching;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Contracts.Pelnotia.Policy;
using VALSAFEN.SharedContext;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Core.FileFolderPolicy;
using DorbeVex.Client.Library.Tools;
using VALSAFEN.SharedEverywhere.Exceptions;
using VALSAFEN.Client.Core.Engines.Recovery.Delete;
using Operations;
using Operations.Logger;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Common;
using Resources = VALSAFEN.Client.Core.Properties.Resources;

namespace VALSAFEN.Client.Core.Engines.Backup.FileFolderPolicy
{
    /// <summary>
    /// An instance keeps a set of unreachable network roots for its whole life. A root that failed
    /// once is answered as undecided for every later file checked by the same instance, including
    /// files in later passes.
    /// </summary>
    public class FileFolderRetentionPolicy : RetentionPolicyBase
    {
        /// <summary>
        /// Number of records handed to one cloud cleanup by the remove-unchanged rule; for example,
        /// 250 files are processed as batches of 100, 100 and 50.
        /// </summary>
        private const int BatchSize = 100;
        /// <summary>
        /// Interval given to the ExecutionThrottler that wraps the "removed so far" progress events
        /// in RemoveUnchanged.
        /// </summary>
        private readonly TimeSpan _reportInterval = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Outcome of an existence check. Undefined means the check could not decide, and
        /// GetDeletedProtectedFiles then neither marks the file deleted nor lists it as restored.
        /// </summary>
        private enum FileFoundResult
        {
            Undefined,
            Found,
            NotFound
        }

        /// <summary>
        /// Path roots of UNC files whose retry check threw ConnectionException. Matching ignores
        /// case, so "\\SRV\Share" and "\\srv\share" count as one entry.
        /// </summary>
        private readonly HashSet<string> _failedRemoteConnections =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Both rules use this filter to skip files that are covered by image stream backups.
        /// </summary>
        private readonly ImageStreamFileFilter _imageStreamFilter;
        /// <summary>
        /// Used only by the remove-deleted rule, to skip local paths on drives that are not
        /// enabled; network paths bypass it.
        /// </summary>
        private readonly DriveFilter _driveFilter;
        private readonly Account _account;
        /// <summary>
        /// Used to load the online backup repository and to drop live-protected files from
        /// remove-unchanged candidates.
        /// </summary>
        private readonly IProtectManager _protectManager = Global.ProtectManagerFactory.Create();

        /// <summary>
        /// First-chance existence check in IsFileExist; the retry path uses the session file reader
        /// instead.
        /// </summary>
        private readonly FileExistsChecker _fileExistsChecker = new FileExistsChecker();

        /// <summary>
        /// These four format strings each take a file count in {0}, which SendInfoNotification or
        /// SendWarningNotification fills in.
        /// </summary>
        private readonly string _successfullyAppliedMessage =
            Resources.FileFolderRetentionPolicy_Apply_Retention_policies_have_been_successfully_applied___0__files_removed_from_cloud_;

        private readonly string _applyFailedMessage =
            Resources.FileFolderRetentionPolicy_Apply_There_was_an_error_applying_retention_policies___0__files_removed_from_cloud_;

        private readonly string _filesSelectedForRemovingMessage =
            Resources.FileFolderRetentionPolicy_Apply_Retention_policies____0__files_selected_for_removing_from_cloud_;

        private readonly string _haveRemovedSoFarMessage =
            Resources.FileFolderRetentionPolicy_Apply_Retention_Policies_have_removed__0__files_from_the_cloud_so_far___;

        /// <summary>
        /// Holds the local backup copy; its units are deleted only after the cloud deletion and the
        /// protect database purge have succeeded.
        /// </summary>
        private readonly ILocalBackupManager _localBackupManager;

        /// <summary>
        /// The image stream filter and the local backup manager are bound to the session's account
        /// at construction, so one instance serves one account.
        /// </summary>
        public FileFolderRetentionPolicy(IBackupSession backupSession, IImageStreamRepository imageStreamRepo) : base(
            backupSession)
        {
            Guard.AgainstNull(backupSession, nameof(backupSession));
            Guard.AgainstNull(imageStreamRepo, nameof(imageStreamRepo));

            _account = backupSession.Account;
            _imageStreamFilter = new ImageStreamFileFilter(BackupSession.Account, imageStreamRepo);
            _driveFilter = new DriveFilter();
            _localBackupManager = new LocalBackupManager(_account);
        }

        /// <summary>
        /// Validates the arguments, then returns with only a warning when the rule is disabled or
        /// has no day count. Otherwise it announces the start on the bus and runs the rule with the
        /// configured number of days.
        /// </summary>
        public void ApplyRemoveUnchangedPolicy(IBackupsetRepository backupsetRepository, ICache cache,
            ICancellation cancellation)
        {
            using (var operation = this.Operation())
            {
                Guard.AgainstNull(backupsetRepository, nameof(backupsetRepository));
                Guard.AgainstNull(cache, nameof(cache));
                Guard.AgainstNull(cancellation, nameof(cancellation));

                if (BackupSession.Account.Settings.FileFolderRemoveUnchangedEnabled == false ||
                    BackupSession.Account.Settings.RemoveUnchangedFilesAfterDays == null)
                {
                    operation.Warn("Remove unchanged files retention policy not enabled or number of days is invalid.");
                    return;
                }

                var protectRepository = BackupSession.ProtectRepository;

                operation.Info("Beginning to apply remove unchanged retention policies..");

                SendInfoNotification(Resources.FileFolderRetentionPolicy_Apply_Beginning_to_apply_retention_policies_);

                TryToApplyRemoveUnchangedPolicy(protectRepository,
                    BackupSession.Account.Settings.RemoveUnchangedFilesAfterDays.Value, cancellation);
            }
        }

        /// <summary>
        /// Any exception thrown inside is logged and turned into a warning event carrying
        /// removedFiles, so this rule's failures never reach the caller.
        /// </summary>
        private void TryToApplyRemoveUnchangedPolicy(IProtectRepository protectRepository,
            int removeUnchangedFilesAfterDays, ICancellation cancellation)
        {
            using (var operation = this.Operation())
            {
                var removedFiles = 0;
                try
                {
                    // A failed refresh throws here, and the catch below ends the whole pass before
                    // any candidate is read.
                    RefreshRecovery();
                    OnlineBackupRepository.Load(BackupSession.Account.Login, _protectManager);

                    // Reads files older than the configured days minus the warning window, so
                    // candidates include files that will reach the limit within the window. For
                    // example, 90 days with a 7-day window reads files older than 83 days.
                    // Image-stream and live-protected files are then dropped.
                    var candidatesUnits = GetFileFolderProtectedFilesOlderThan(protectRepository,
                        fingerPrintReader =>
                            fingerPrintReader.ReadFilesOlderThan(removeUnchangedFilesAfterDays -
                                                                 MaxDaysToSendReportBeforeFileIsDeleted));

                    // A candidate is deleted only if its warning was sent at least the window
                    // length ago. With a 7-day window, a file warned 3 days ago waits for a later
                    // pass, and a file warned 8 days ago is deleted.
                    var filesToDelete = candidatesUnits
                        .Where(unit => unit.NotificationUnchangedSentOn != null &&
                                       DateTime.Now - unit.NotificationUnchangedSentOn >=
                                       TimeSpan.FromDays(MaxDaysToSendReportBeforeFileIsDeleted))
                        .ToList();

                    // Candidates that were never warned are given an email entry. Candidates
                    // warned recently fall into neither list on this pass.
                    var filesToSendNotification = candidatesUnits.Where(f => f.NotificationUnchangedSentOn == null)
                        .Select(n => new FileDeletionNotificationData
                        {
                            FullName = n.Path,
                            DaysToDeletion = MaxDaysToSendReportBeforeFileIsDeleted
                        }).ToArray();

                    operation.Debug($"candidatesUnits: {candidatesUnits.Count}, filesToDelete: {filesToDelete.Count}, filesToSentNotification: {filesToSendNotification.Length}");

                    if (filesToSendNotification.Any())
                    {
                        SendEmailNotification(
                            filesToSendNotification,
                            BackupSession,
                            RetentionPolicyType.FileFolderRemoveUnchangedFiles);
                    }

                    // The log line counts all candidates, while the event below reports only the
                    // files actually selected for deletion.
                    operation.Info("Retention policies have selected {0} files for removal from the cloud.",
                        candidatesUnits.Count);
                    SendInfoNotification(_filesSelectedForRemovingMessage, filesToDelete.Count);

                    if (filesToDelete.Any())
                    {
                        // Cancellation is checked once before deletion starts; the warning emails
                        // have already gone out by this point.
                        if (cancellation.IsCanceled())
                            return;

                        // Picks the recovery system whose name matches this machine, ignoring
                        // case. When none matches, GetRecoveryUnit returns null for every file and
                        // no recovery units are collected.
                        var recoverySystem = new RecoveryStore(null).GetSystems()
                            .FirstOrDefault(
                                sys => sys.Name.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase));

                        removedFiles = RemoveUnchanged(filesToDelete, recoverySystem, cancellation);
                    }

                    SendInfoNotification(_successfullyAppliedMessage, removedFiles);

                    operation.Info("Applying files and folders retention policy completed");
                }
                catch (Exception exception)
                {
                    operation.Error(exception, "Error applying file folder remove unchanged retention policy.");

                    SendWarningNotification(_applyFailedMessage, removedFiles);
                }
            }
        }

        /// <summary>
        /// Cleans up the files in BatchSize slices and adds up the removed counts. It stops after
        /// the first batch whose cleanup fails, or when cancellation is seen after a batch, so a
        /// batch that has started always finishes. Returns the running total.
        /// </summary>
        private int RemoveUnchanged(List<RetentionPolicyFingerprintData> filesToDelete, DataUnit recoverySystem,
            ICancellation cancellation)
        {
            using (this.Operation())
            {
                var totalRemoved = 0;

                var throttler = new ExecutionThrottler(_reportInterval);

                foreach (var batch in GetBatchesFromList(filesToDelete))
                {
                    using (this.Operation($"Cleanup batch of files: {batch.Count}", batch.Count, logLevel: LogLevel.All))
                    {
                        var succeeded = DoCloudFilesCleanup(batch, recoverySystem, out var removed);

                        // The count is added even when the batch failed, so files removed before
                        // the failure are still included in the total.
                        totalRemoved += removed;
                        throttler.Execute(() =>
                        {
                            SendInfoNotification(_haveRemovedSoFarMessage, totalRemoved);
                        });

                        // something gone bad on cloud operation
                        if (!succeeded)
                            break;

                        // cancel signal received - don't start new batch.
                        if (cancellation.IsCanceled())
                            break;
                    }
                }

                return totalRemoved;
            }
        }

        /// <summary>
        /// Settings-driven entry point: returns with a warning when the rule is disabled or has no
        /// day count.
        /// </summary>
        public void ApplyRemoveDeletedPolicy()
        {
            using (var operation = this.Operation())
            {
                if (_account.Settings.FileFolderRemoveDeletedEnabled == false ||
                    _account.Settings.RemoveDeletedFilesAfterDays == null)
                {
                    operation.Warn("Remove deleted files retention policy not enabled or number of days is invalid.");
                    return;
                }

                ApplyRemoveDeletedPolicy(_account.Settings.RemoveDeletedFilesAfterDays.Value);
            }
        }

        /// <summary>
        /// Policy-driven entry point. It does not look at any enabled flag; only a missing day
        /// count stops it.
        /// </summary>
        public void ApplyRemoveDeletedPolicy(PolicyInfo backupPolicy)
        {
            using (this.Operation())
            {
                if (backupPolicy.RemoveDeletedFilesAfterDays == null)
                    return;

                ApplyRemoveDeletedPolicy(backupPolicy.RemoveDeletedFilesAfterDays.Value);
            }
        }

        /// <summary>
        /// Runs the remove-deleted rule with the given number of days, starting the removed count
        /// at zero.
        /// </summary>
        public void ApplyRemoveDeletedPolicy(int keepDays)
        {
            using (var operation = this.Operation())
            {
                operation.Info("Beginning to apply remove deleted retention policies..");
                var removedFiles = 0;
                TryApplyRemoveDeletedPolicy(keepDays, removedFiles);
            }
        }

        /// <summary>
        /// DoCloudFilesCleanup writes the removed count into the parameter removedFiles, and the
        /// error message in the catch reports that value if a later step throws.
        /// </summary>
        private void TryApplyRemoveDeletedPolicy(int keepDays, int removedFiles)
        {
            using (var operation = this.Operation())
            {
                try
                {
                    // Refreshes recovery data; a failed refresh throws and is reported through the
                    // catch below.
                    RefreshRecovery();

                    var protectRepository = BackupSession.ProtectRepository;

                    // Scans every fingerprint record. It stamps a delete date on files that are
                    // newly missing and returns the paths of files that have reappeared.
                    var deletedFiles = GetDeletedProtectedFiles(protectRepository, out var numNewDeleted, out var restored);
                    operation.Info("Found {0} deleted file(s); {1} restored file(s)", deletedFiles.Count, restored.Count);
                    // Restored files have their marks cleared, and deleted files have their delete
                    // date stored, before selection runs. This keeps the dates in the database
                    // consistent for the next pass.
                    UpdateRestoredProtectedFiles(restored);
                    UpdateDeletedProtectedFiles(deletedFiles);

                    var msg = $"Remove deleted retention policy - {numNewDeleted} deleted file(s) found.";
                    SendInfoNotification(msg);
                    var msgRestored= $"Remove deleted retention policy - {restored.Count} restored file(s) found.";
                    SendInfoNotification(msgRestored);

                    var now = DateTime.Now;
                    // Selects files deleted more than keepDays minus the warning window ago. For
                    // example, keepDays 30 with a 7-day window selects files deleted over 23 days
                    // ago. This test is strict, while the warning-age test below uses
                    // greater-or-equal.
                    var candidatesUnits = deletedFiles.Where(f => now - f.DeleteDate > TimeSpan.FromDays(keepDays - MaxDaysToSendReportBeforeFileIsDeleted)).ToList();

                    var filesToDelete = candidatesUnits
                        .Where(unit => unit.NotificationDeletedSentOn != null &&
                                       DateTime.Now - unit.NotificationDeletedSentOn >=
                                       TimeSpan.FromDays(MaxDaysToSendReportBeforeFileIsDeleted))
                        .ToList();

                    var filesToSendNotification = candidatesUnits.Where(f => f.NotificationDeletedSentOn == null)
                        .Select(n => new FileDeletionNotificationData
                        {
                            FullName = n.Path,
                            DaysToDeletion = MaxDaysToSendReportBeforeFileIsDeleted
                        }).ToList();

                    if (filesToSendNotification.Count > 0)
                    {
                        SendEmailNotification(
                            filesToSendNotification,
                            BackupSession,
                            RetentionPolicyType.FileFolderRemoveDeletedFiles);
                    }

                    // Unlike the remove-unchanged rule, every selected file goes to a single
                    // cleanup call, with no batching and no cancellation check. On failure,
                    // DoCloudFilesCleanup raises its own warning.
                    if (filesToDelete.Count > 0)
                    {
                        operation.Info("{0} file(s) deleted from local machine before, will be removed from cloud.",
                            filesToDelete.Count);

                        var msg2 = $"Remove deleted retention policy - {filesToDelete.Count} files(s) selected for removing from cloud.";
                        SendInfoNotification(msg2);
                        var recoverySystem = GetRecoverySystem();

                        DoCloudFilesCleanup(filesToDelete, recoverySystem, out removedFiles);

                        operation.Info("{0} file(s) removed from cloud.", removedFiles);

                        var msg3 =
                            $"Remove deleted retention policy  successfully applied.{removedFiles} file(s) removed from cloud.";
                        SendInfoNotification(msg3);
                    }
                }
                catch (Exception exception)
                {
                    operation.Error(exception, "Error applying file folder remove deleted retention policy");

                    var errMsg = $"There was an error applying file folder retention policy- remove deleted files. {removedFiles} file(s) removed from cloud";
                    SendWarningNotification(errMsg);
                }
            }
        }

        /// <summary>
        /// Performs the same case-insensitive machine-name lookup used by the remove-unchanged
        /// rule; returns null when no system matches.
        /// </summary>
        private static DataUnit GetRecoverySystem()
        {
            var recoveryStore = new RecoveryStore(null);
            var system = recoveryStore.GetSystems()
                .FirstOrDefault(
                    sys => sys.Name.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase));
            return system;
        }

        /// <summary>
        /// Reads the record for each restored path. When it has a delete date, the date and all
        /// three notification marks are cleared. Records without a date are still added and
        /// rewritten as they are. Paths with no record are skipped. The write happens after the
        /// reader is disposed, and only when there is something to write.
        /// </summary>
        private void UpdateRestoredProtectedFiles(List<string> restoredFiles)
        {
            var dlst = new List<IProtectRecord>();
            using (var protectRepository = ProtectRepositoryInstance.OpenReader())
            {
                foreach (var fullName in restoredFiles)
                {
                    var f = protectRepository.Read(fullName);
                    if (f != null)
                    {
                        // Reset delete notification flags
                        if (f.DeleteDate != null)
                        {
                            f.DeleteDate = null;
                            f.NotificationDeletedSentOn = null;
                            f.NotificationMoveToCloudSentOn = null;
                            f.NotificationUnchangedSentOn = null;
                        }

                        dlst.Add(f);
                    }
                }
            }

            if (dlst.Count > 0)
            {
                ProtectRepositoryInstance.Write(dlst);
            }
        }

        /// <summary>
        /// Clears the unchanged-warning mark so that affected files are warned again before
        /// removal. With null, it scans all fingerprints for records that carry the mark; with a
        /// list, it uses those paths as given. It opens its own repository, so it needs no
        /// instance.
        /// </summary>
        public static void ResetRemoveUnchangedPolicy(List<string> filesToUpdate = null)
            {
                var protectRepository =
                    new ProtectRepository(DB.DB.ProtectSync());

                if (filesToUpdate == null)
                {
                    filesToUpdate = new List<string>();
                    using (var fr = protectRepository.OpenFingerprintReader())
                    {
                        var files = fr.ReadAll();
                        foreach (var f in files)
                        {
                            if (f.NotificationUnchangedSentOn != null)
                            {
                                filesToUpdate.Add(f.Path);
                            }
                        }
                    }
                }

                // An empty list ends the method without opening a reader or writing anything.
                if (filesToUpdate.Count > 0)
                {
                    var dlst = new List<IProtectRecord>();
                    using (var repReader = protectRepository.OpenReader())
                    {
                        foreach (string fullName in filesToUpdate)
                        {
                            var f = repReader.Read(fullName);
                            if (f != null)
                            {
                                f.NotificationUnchangedSentOn = null;
                                dlst.Add(f);
                            }
                        }
                    }
                    protectRepository.Write(dlst);
                }
            }

        /// <summary>
        /// Clears the delete date and every notification mark on all records that have a delete
        /// date. The remove-deleted rule then treats those files as if seen for the first time, and
        /// warns before removing them.
        /// </summary>
        public static void ResetRemoveDeletedPolicy()
        {
            var protectRepository =
                new ProtectRepository(DB.DB.ProtectSync());
            var filesToUpdate = new List<string>();
            using (var fr = protectRepository.OpenFingerprintReader())
            {
                var files = fr.ReadAll();
                foreach (var f in files)
                {
                    if (f.DeleteDate != null)
                    {
                        filesToUpdate.Add(f.Path);
                    }
                }
            }

            if (filesToUpdate.Count > 0)
            {
                var dlst = new List<IProtectRecord>();
                using (var repReader = protectRepository.OpenReader())
                {
                    foreach (string fullName in filesToUpdate)
                    {
                        var f = repReader.Read(fullName);
                        if (f != null)
                        {
                            // Reset delete notification flags
                            f.DeleteDate = null;
                            f.NotificationDeletedSentOn = null;
                            f.NotificationMoveToCloudSentOn = null;
                            f.NotificationUnchangedSentOn = null;

                            dlst.Add(f);
                        }
                    }
                }
                protectRepository.Write(dlst);
            }
        }

        /// <summary>
        /// Sets the current time only on records that have no delete date yet, so the time of first
        /// detection is kept across passes. The in-memory copy was dated in
        /// GetDeletedProtectedFiles; this step stores a date on the persisted record.
        /// </summary>
        private void UpdateDeletedProtectedFiles(List<RetentionPolicyFingerprintData> deletedFiles)
        {
            var dlst = new List<IProtectRecord>();
            using (var protectRepository = ProtectRepositoryInstance.OpenReader())
            {
                foreach (var fingerprintData in deletedFiles)
                {
                    var f = protectRepository.Read(fingerprintData.Path);
                    if (f != null)
                    {
                        if (f.DeleteDate == null)
                            f.DeleteDate = DateTime.Now;

                        dlst.Add(f);
                    }
                }
            }

            if (dlst.Count > 0)
            {
                ProtectRepositoryInstance.Write(dlst);
            }
        }

        /// <summary>
        /// Formats only when arguments are given, so a message passed alone is raised exactly as
        /// written, braces included.
        /// </summary>
        private void SendInfoNotification(string msg, params object[] args)
        {
            if (args.Any())
                msg = string.Format(msg, args);

            BackupSession.Bus.Event<Info>().Raise(msg);
        }

        /// <summary>
        /// Formats in the same way as SendInfoNotification but raises a Warn event.
        /// </summary>
        private void SendWarningNotification(string errMsg, params object[] args)
        {
            if (args.Any())
                errMsg = string.Format(errMsg, args);

            BackupSession.Bus.Event<Warn>().Raise(errMsg);
        }

        /// <summary>
        /// Maps each file to a recovery unit and deletes those units from the cloud. Only if that
        /// succeeds does it remove every given path from the protect database, including files that
        /// had no unit, and delete the units from local backup. On failure it raises the error as a
        /// warning and returns false; removed then holds whatever count the processor reported.
        /// </summary>
        private bool DoCloudFilesCleanup(IReadOnlyCollection<RetentionPolicyFingerprintData> filesToRemove,
            DataUnit recoverySystem, out int removed)
        {
            using (var operation = this.Operation($"Applying files and folders retention policy: for batch of {filesToRemove.Count} files.", filesToRemove.Count))
            {

                var recoveryUnits = new List<DataUnit>();
                var filesPath = new List<string>();
                string errMsg;

                using (this.Operation("Select orphaned protected files", logLevel: LogLevel.All))
                {

                    foreach (var file in filesToRemove)
                    {
                        // Files without a matching unit still have their paths added below, so
                        // they are purged from the protect database after a successful cloud step.
                        var recUnit = GetRecoveryUnit(recoverySystem, file);
                        if (recUnit != null)
                        {
                            recoveryUnits.Add(recUnit);
                        }

                        filesPath.Add(file.Path);
                    }
                }

                if (!TryRemoveFromCloudAndProtectDb(recoveryUnits, out removed, out errMsg))
                {
                    SendWarningNotification(errMsg);
                    return false;
                }

                // remove all deleted files from protected db
                using (var protectCleaner = ProtectRepositoryInstance.OpenCleaner())
                {
                    protectCleaner.DeleteFiles(filesPath, false);
                }

                using (this.Operation($"Delete units from LocalBackup: {recoveryUnits.Count}", recoveryUnits.Count))
                    _localBackupManager.TryExecute(localBackupServer => localBackupServer.DeleteUnits(recoveryUnits));

                operation.Debug("{0} cache records invalidated", filesToRemove.Count);

                operation.Info("Removed {0} file(s) from cloud and protect DB.", removed);
                return true;
            }
        }

        /// <summary>
        /// Looks up "&lt;machine&gt;\&lt;path&gt;" under the recovery system. For a UNC path that
        /// is not found, it asks the network manager for the mapped-drive form and tries again. For
        /// example, "\\srv\share\a.txt" mapped to "Z:\a.txt" is looked up as
        /// "&lt;machine&gt;\Z:\a.txt". It returns null when there is no mapping or the mapping
        /// equals the original path.
        /// </summary>
        private DataUnit GetRecoveryUnit(DataUnit recoverySystem, RetentionPolicyFingerprintData file)
        {
            if (recoverySystem == null)
                return null;

            var unitName = Environment.MachineName + "\\" + file.Path;
            var unit = recoverySystem.FindRelativelyToMe(unitName);

            if (unit != null || !IsNetworkResource(file.Path))
                return unit;

            //for UNC paths
            var mappedPath = BackupSession.NetworkManager.GetMappedPathFromUnc(file.Path);
            if (String.IsNullOrEmpty(mappedPath) || mappedPath == file.Path)
                return null;

            unitName = Environment.MachineName + "\\" + mappedPath;
            unit = recoverySystem.FindRelativelyToMe(unitName);

            return unit;
        }

        /// <summary>
        /// Results come only from the Finish handler: a null ErrorMessage means success, and
        /// FilesProcessed is taken in both cases. If Finish has not been raised by the time Delete
        /// returns, the defaults report failure, zero removed and an empty message.
        /// </summary>
        private bool TryRemoveFromCloudAndProtectDb(List<DataUnit> recoveryUnits, out int filesRemoved, out string errMsg)
        {
            using (var operation = this.Operation(logLevel: LogLevel.All))
            {
                var deleteProcessor =
                    new DeleteProcessor(Environment.MachineName, recoveryUnits.ToArray(),
                        ProtectRepositoryInstance);
                var msg = string.Empty;
                var removed = 0;
                var result = false;
                deleteProcessor.Finish += (s, eventArg) =>
                {
                    if (eventArg.ErrorMessage == null)
                    {
                        result = true;
                        msg = string.Empty;
                    }
                    else
                    {
                        result = false;
                        msg = eventArg.ErrorMessage;
                    }

                    removed = eventArg.FilesProcessed;
                };

                deleteProcessor.Delete();

                operation.Debug("{0} files deleted from cloud", removed);

                filesRemoved = removed;
                errMsg = msg;

                return result;
            }
        }

        /// <summary>
        /// Runs the supplied query on a fingerprint reader and keeps each record that is neither in
        /// an image stream backup nor live-protected. The reader is disposed once the sequence has
        /// been read in full.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity"),
         SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private List<RetentionPolicyFingerprintData> GetFileFolderProtectedFilesOlderThan(
            IProtectRepository protectRepository, Func<IFingerprintReader, IEnumerable<RetentionPolicyFingerprintData>> readFiles)
        {
            var deletedFiles = new List<RetentionPolicyFingerprintData>();
            using (var fingerPrintReader = protectRepository.OpenFingerprintReader())
            {
                foreach (var fingerprintData in readFiles(fingerPrintReader))
                {
                    var filePath = fingerprintData.Path;
                    if (_imageStreamFilter.IsInImageStreamBackup(filePath) || IsInLiveProtect(filePath))
                        continue;

                    deletedFiles.Add(fingerprintData);
                }
            }

            return deletedFiles;
        }

        /// <summary>
        /// True for paths that begin with two backslashes, such as "\\server\share\f.txt"; false
        /// for "C:\f.txt".
        /// </summary>
        private static bool IsNetworkResource(string fileName)
        {
            return fileName.StartsWith("\\\\");
        }

        /// <summary>
        /// Scans all fingerprint records, skipping local paths on disabled drives and image-stream
        /// files. A file that is found and has a delete date goes to the restored list. A missing
        /// file is always added to the deleted list; it is dated and counted as new only if it had
        /// no date before. Undefined results are ignored, so unreachable files keep their current
        /// state.
        /// </summary>
        private List<RetentionPolicyFingerprintData> GetDeletedProtectedFiles(IProtectRepository protectRepository,
            out int numNewDeleted, out List<string> returned)
        {
            using (this.Operation())
            {
                var deletedFiles = new List<RetentionPolicyFingerprintData>();
                List<string> returnedFiles = new List<string>();
                numNewDeleted = 0;
                using (var fingerPrintReader = protectRepository.OpenFingerprintReader())
                {
                    foreach (var fingerprintData in fingerPrintReader.ReadAll())
                    {
                        var filePath = fingerprintData.Path;
                        if (!IsNetworkResource(filePath) && !_driveFilter.IsDriveEnabled(filePath))
                        {
                            continue;
                        }
                        if (_imageStreamFilter.IsInImageStreamBackup(filePath)) 
                            continue;

                        switch (IsFileExist(filePath))
                        {
                            case FileFoundResult.Found:
                                // Checks if a previously deleted file is back
                                if (fingerprintData.DeleteDate != null)
                                {
                                    returnedFiles.Add(fingerprintData.Path);
                                }
                                break;
                            case FileFoundResult.NotFound:
                                if (fingerprintData.DeleteDate == null)
                                {
                                    fingerprintData.SetDeleteDate();
                                    numNewDeleted++;
                                }
                                deletedFiles.Add(fingerprintData);
                                break;
                        }
                    }
                }

                returned = returnedFiles;
                return deletedFiles;
            }
        }

        /// <summary>
        /// Files under a root already known to be unreachable return Undefined without touching the
        /// disk. Exceptions that show the network drive is unavailable, the network path was not
        /// found, or an unexpected network error occurred lead to a second check; any other error
        /// returns Undefined.
        /// </summary>
        private FileFoundResult IsFileExist(string path)
        {
            // For "\\srv\share\a.txt" the root is "\\srv\share", so unreachable roots are tracked
            // per share.
            string root = Alphaleonis.Win32.Filesystem.Path.GetPathRoot(path);
            if (IsNetworkResource(path) && _failedRemoteConnections.Contains(root))
                return FileFoundResult.Undefined;
            try
            {
                // Converts the path to its long-path form so that deep paths can still be checked.
                var longPath = Alphaleonis.Win32.Filesystem.Path.GetLongPath(path);
                var exists = _fileExistsChecker.ExistsExWithCache(longPath);

                return exists
                    ? FileFoundResult.Found
                    : FileFoundResult.NotFound;
            }
            catch (Exception ex)
            {
                Log.Debug(ex);
                IOException ioException = ex as IOException;
                return ioException.NetworkDriveNotAvailable() ||
                       ioException.NetworkPathNotFound() ||
                       ioException.UnexpectedNetworkErrorOccurred()
                    ? ReTryCheckExistingOfFile(path)
                    : FileFoundResult.Undefined;
            }
        }
        /// <summary>
        /// Repeats the check through the session's file reader. A ConnectionException records the
        /// root in _failedRemoteConnections, so later files on that share return Undefined at once.
        /// Every exception yields Undefined rather than NotFound, which keeps a file from being
        /// marked deleted just because its share could not be reached.
        /// </summary>
        private FileFoundResult ReTryCheckExistingOfFile(string path)
        {
            string root = Alphaleonis.Win32.Filesystem.Path.GetPathRoot(path);
            try
            {
                var longPath = Alphaleonis.Win32.Filesystem.Path.GetLongPath(path);
                return BackupSession.FileReader.Exists(longPath)
                    ? FileFoundResult.Found
                    : FileFoundResult.NotFound;
            }
            catch (ConnectionException ex)
            {
                _failedRemoteConnections.Add(root);
                Log.Debug(ex);
            }
            catch (Exception ex)
            {
                Log.Debug(ex);
            }
            return FileFoundResult.Undefined;
        }


        /// <summary>
        /// Live-protected files are excluded from remove-unchanged candidates, as reported by the
        /// protect manager.
        /// </summary>
        private bool IsInLiveProtect(string fileName)
        {
           return _protectManager.IsLiveProtected(fileName);
           
        }

        /// <summary>
        /// Yields consecutive slices of up to BatchSize items. For example, 230 items give slices
        /// starting at 0, 100 and 200, with counts of 100, 100 and 30. An empty list yields
        /// nothing. Each slice is a new list made by GetRange.
        /// </summary>
        private IEnumerable<List<T>> GetBatchesFromList<T>(List<T> source)
        {
            for (int i = 0; i < source.Count; i += BatchSize)
            {
                int count = source.Count - i;
                int range = count >= BatchSize ? BatchSize : count;
                yield return source.GetRange(i, range);
            }
        }

        /// <summary>
        /// Passes a 10-second value and a count of 3 to TryRefresh and throws when it reports
        /// failure. Both rules call this inside their try blocks, so the failure becomes a logged
        /// error and a warning event.
        /// </summary>
        private void RefreshRecovery()
        {
            var isRefreshed =
                RecoveryService.TryRefresh(_account, TimeSpan.FromSeconds(10), 3);

            if (!isRefreshed)
            {
                throw new VALSAFENException("The refreshing of recovery was failed");
            }
        }
    }
}
