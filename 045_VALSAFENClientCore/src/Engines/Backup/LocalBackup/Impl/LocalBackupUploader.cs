/*
 * A single background task takes batches of data units queued by Protect and copies each into the
 * local backup store, unless the store already holds an archive with the same content hash at the
 * same path. Each batch is split into groups of up to 200 units with their fingerprints, and each
 * group needs one hash lookup on the local backup server. When the caller asked for lock checks,
 * units that fail with a lock error are queued so GetLockedDataUnits can hand them back. Complete
 * closes the queue, waits for the task, reports its failures on the session bus and disposes the
 * queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.DB.LocalBackup;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Common;
using Resources = VALSAFEN.Client.Core.Properties.Resources;

namespace VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl
{
    public sealed class LocalBackupUploader : Logged, ILocalBackupUploader
    {
        /// <summary>
        /// One queued request: the units from a single Protect call and whether lock failures on
        /// them should be recorded.
        /// </summary>
        private class Item
        {
            public DataUnit[] DataUnits { get; set; }
            public bool CheckLock { get; set; }
        }

        /// <summary>
        /// A unit paired with its fingerprint and the index of its 200-unit group within the
        /// request.
        /// </summary>
        private class GroupItem
        {
            public int GroupIndex { get; set; }
            public DataUnit Unit { get; set; }
            public Fingerprint Fingerprint { get; set; }
        }

        private readonly ILocalBackupManager _localBackupManager;
        private readonly IBackupSession _session;

        /// <summary>
        /// Runs Upload from construction on; Upload always returns 0, so only completion and
        /// exceptions matter.
        /// </summary>
        private readonly Task<int> _uploadTask;
        private readonly BlockingCollection<Item> _queue = new BlockingCollection<Item>();
        /// <summary>
        /// Filled by the upload task and drained by GetLockedDataUnits.
        /// </summary>
        private readonly ConcurrentQueue<DataUnit> _lockedUnits = new ConcurrentQueue<DataUnit>();
        /// <summary>
        /// Keeps the busy-server error to one report, even when the flattened task exception holds
        /// several cancellations.
        /// </summary>
        private volatile bool _notifiedAboutCancellation;

        public LocalBackupUploader(ILocalBackupManager localBackupManager, IBackupSession session)
        {
            _localBackupManager = localBackupManager;
            _session = session;
            // The task starts consuming at once, so Protect can be called right after
            // construction.
            _uploadTask = Task.Factory.StartNew(Upload, session.BackupTerminationToken, TaskCreationOptions.None, TaskScheduler.Default);
        }

        public IEnumerable<DataUnit> GetLockedDataUnits()
        {
            // Each enumeration removes the units it yields, so a later call returns only units
            // locked since then; nothing is removed until the caller enumerates.
            while (_lockedUnits.TryDequeue(out var unit)) { yield return unit; }
        }

        public void Protect(DataUnit dataUnit, bool checkLock)
        {
            // The collection is unbounded, so this does not wait; after Complete, adding throws
            // because the collection is marked complete.
            _queue.TryAdd(new Item { DataUnits = new[] { dataUnit }, CheckLock = checkLock });
        }

        public void Protect(IEnumerable<DataUnit> dataUnits, bool checkLock)
        {
            // The sequence is copied to an array here, so later changes to the caller's collection
            // do not affect the queued request.
            _queue.TryAdd(new Item { DataUnits = dataUnits.ToArray(), CheckLock = checkLock });
        }

        private volatile bool _completed;
        /// <summary>
        /// A repeated call returns at once; Wait runs even if CompleteAdding throws.
        /// </summary>
        public void Complete()
        {
            if (_completed) { return; }
            _completed = true;
            try { _queue.CompleteAdding(); }
            finally { Wait(); }
        }

        private void Wait()
        {
            // If the termination token is cancelled, the wait ends with
            // OperationCanceledException, which is logged below as a warning.
            try { _uploadTask.Wait(_session.BackupTerminationToken); }
            catch (AggregateException ex)
            {
                if (ex.InnerExceptions == null) { Log.Error(ex, "Wait all upload Tasks failed"); }
                else foreach (var exception in ex.Flatten().InnerExceptions)
                    {
                        // Failures other than task cancellation are logged and raised to the user
                        // with their friendly message.
                        if (exception != null && !(exception is TaskCanceledException))
                        {
                            Log.Error(exception);
                            _session.Bus.Event<Error>().Raise(exception.FriendlyMessage());
                        }
                        else if (exception != null && !_notifiedAboutCancellation && !_session.IsUserCanceled)
                        {
                            // A cancellation the user did not request is reported as the server
                            // being busy or unavailable.
                            Log.Error(exception);
                            _session.Bus.Event<Error>().Raise(Resources.Cloud_UploadPackages_Backup_can_t_continue_due_to_server_is_too_busy_or_unavailable_EventMdg);
                            _notifiedAboutCancellation = true;
                        }
                    }
            }
            catch (OperationCanceledException) { Log.Warn("Upload cancelled."); }
            finally { _queue.Dispose(); }
        }

        private int Upload()
        {
            // Set on the worker thread so text formatted there uses the app's culture.
            LocalizationManager.SetAppCultureToCurrentThread();
            _localBackupManager.TryExecute(localBackupServer =>
            {
                // Blocks with no timeout until an item arrives and returns false once the queue is
                // completed and empty, which ends the loop; a cancelled token throws instead.
                while (_queue.TryTake(out var item, -1, _session.BackupTerminationToken))
                {
                    foreach (var group in GetGroups(item))
                    {
                        var hashes = group.Select(it => it.Fingerprint.Hash);
                        // The lookup groups returned archives by hash, ignoring case; a hash the
                        // server does not know yields an empty sequence.
                        var achivesLocalBackup = localBackupServer.GetArchiveDataByHashes(hashes)
                                                                  .ToLookup(it => it.FileSha256hash, StringComparer.OrdinalIgnoreCase);
                        foreach (var groupItem in group)
                        {
                            var wildFilePath = groupItem.Fingerprint.Path;
                            // A path with one leading backslash gets a second one before
                            // comparison, e.g. \x\y becomes \\x\y; paths of two characters or
                            // fewer, or with two leading backslashes, stay as they are.
                            if (wildFilePath.Length > 2 && wildFilePath[0] == '\\' && wildFilePath[1] != '\\')
                            {
                                wildFilePath = @"\" + wildFilePath;
                            }

                            // True when no stored archive with this hash has this path, including
                            // when the hash is absent, so a unit is skipped only when identical
                            // content is already stored at the same path.
                            var hashDifferentPath = achivesLocalBackup[groupItem.Fingerprint.Hash]
                                .All(it => StringComparer.OrdinalIgnoreCase.Compare(it.FilePath, wildFilePath) != 0);
                            if (!hashDifferentPath)
                            {
                                continue;
                            }

                            var dataUnit = groupItem.Unit;
                            try
                            {
                                localBackupServer.BackupLocally(dataUnit, groupItem.Fingerprint, _session, false);
                                // User cancellation is checked after each file, so the file in
                                // progress is finished first.
                                if (_session.UserCancellation.IsCanceled()) { throw new OperationCanceledException(); }
                            }
                            catch (OperationCanceledException) { throw; }
                            catch (NotEnoughFreeSpaceException) { throw; }
                            catch (IOException ex)
                            {
                                // Disk-full and network or path errors are rethrown and end the
                                // whole upload task; other IO errors skip only this file.
                                if (ex.NotEnoughDiskSpace() || ex.NetworkDriveNotAvailable() ||
                                    ex.NetworkPathNotFound() || ex.UnexpectedNetworkErrorOccurred() || ex.PathNotFound()) { throw; }
                                
                                // Only requests made with checkLock record lock failures; without
                                // it the file is just logged.
                                if (item.CheckLock && ex.FileIsLocked()) { _lockedUnits.Enqueue(dataUnit); }
                                Log.Warn(ex, "Could not open file {0} for local backup sync.", dataUnit.Name);
                            }
                            catch (Exception ex) { Log.Warn(ex, "Could not backup locally file {0}", dataUnit.Name); }
                        }
                    }
                }
            }, false, false);
            return 0;
        }

        /// <summary>
        /// Groups are formed by position before units without a fingerprint are dropped, so 450
        /// units give groups of 200, 200 and 50, or fewer after drops. The fingerprint reader is
        /// opened only when the first unit lacking a fingerprint is met. ToList runs the query
        /// before finally disposes the reader; a deferred query would read after disposal.
        /// </summary>
        private IEnumerable<IGrouping<int, GroupItem>> GetGroups(Item item)
        {
            IFingerprintReader fingerprintReader = null;
            var fingerprintRepo = _session.ProtectRepository;
            try
            {
                return item.DataUnits
                    .Select((it, i) => new GroupItem() { GroupIndex = i / 200, Unit = it, Fingerprint = it.Fingerprint ?? (fingerprintReader ?? (fingerprintReader = fingerprintRepo.OpenFingerprintReader())).Read(it) })
                    .Where(it => it.Fingerprint != null)
                    .GroupBy(it => it.GroupIndex)
                    .ToList();
            }
            finally
            {
                fingerprintReader?.Dispose();
            }
        }
    }
}
