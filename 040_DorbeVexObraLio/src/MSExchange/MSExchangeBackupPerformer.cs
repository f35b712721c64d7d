/*
 * Runs Exchange database backups through the base backup template, one database at a time.
 * GetItemsToBackup checks the Exchange credentials and the VSS writer, loads the online databases,
 * reads the leftover counts from each database's pending folder into _dbBackupCounters, and raises
 * the run summary. It must run before PrepareFolder, which reads that dictionary and
 * _dbItemsForBackup. For each database, PrepareFolder first tries to finish an interrupted upload
 * found in the pending folder, then chooses full or incremental, purges the pending folder, and
 * returns the prepared backupset files, or null to skip the database. FinalizeItemBackup uses the
 * _exchangeBackupManager and _isFullBackup that PrepareFolder set for the same database to move or
 * delete temporary files and record dates, and PostBackupAction disposes the last manager and
 * reports selected databases that were offline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Exceptions;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.BackupsetFilter;
using DorbeVex.Client.Library.Core.Delete;
using DorbeVex.Client.Library.Core.Enumerators;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.Core.ServerBackup;
using DorbeVex.Client.Library.Core.ServerBackup.Core;
using DorbeVex.Client.Library.Core.ServerBackup.Exchange;
using DorbeVex.Client.Library.Core.ShadowCopy;
using DorbeVex.Client.Library.Events;
using DorbeVex.Client.Library.Events.FileFolder;
using DorbeVex.Client.Library.Events.Notifications;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Client.Library.Repositories;
using DorbeVex.Common;
using DorbeVex.Common.Events;
using DorbeVex.Common.Exceptions;
using DorbeVex.Common.Localization;
using DorbeVex.ObraLio.BackupPerforming;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.Exceptions;
using DorbeVex.ObraLio.FileFolder;
using DorbeVex.ObraLio.Tools;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.ObraLio.MSExchange
{
    /// <summary>
    /// Specializes the backup template for ExchangeDatabase items. The private fields carry state
    /// from one template call to the next, so the per-database calls must stay paired:
    /// PrepareFolder for a database, then FinalizeItemBackup for that same database, before
    /// PrepareFolder moves on to the next one.
    /// </summary>
    public class MSExchangeBackupPerformer : BackupPerformerBase<ExchangeDatabase>
    {
        /// <summary>
        /// Passed as the buffer size to FileEnumerator.NextFiles in ProcessBackupsetFiles. It is
        /// not used anywhere else in this class.
        /// </summary>
        private readonly int _mftReadBufferDefaultSize = 2000;
        /// <summary>
        /// The size limit passed to NextFiles together with the count limit below. How the two
        /// limits shape each batch is decided inside the enumerator.
        /// </summary>
        private readonly long _mftReadEntriesLimitSizeForIncomplete = VALSAFEN.SharedEverywhere.IntExtensions.GB(10);
        /// <summary>
        /// The count limit passed to NextFiles alongside the size limit above.
        /// </summary>
        private readonly int _mftReadEntriesLimitCountForIncomplete = 5;
        /// <summary>
        /// Every database that GetKnownDatabases returns, online or not. FillRcDatabases counts the
        /// selected ones, and SkipOfflineDatabaseAndCount compares them with the online list. It
        /// stays null until GetItemsToBackup gets past loading.
        /// </summary>
        private IList<ExchangeDatabase> _dbItemsForBackup;
        /// <summary>
        /// The manager for the database currently being processed. PrepareFolder disposes the
        /// previous manager through DisposeVss before creating a new one, and FinalizeItemBackup
        /// uses the manager left by PrepareFolder.
        /// </summary>
        private ExchangeBackupManager _exchangeBackupManager;
        /// <summary>
        /// The last file name reported by OnPrepareBackupStarted. It lets progress events, which
        /// carry no name of their own, be tagged with the file being prepared.
        /// </summary>
        private string _prepareBackupFileName;
        /// <summary>
        /// Keyed by database name, it holds the count and total size of local files left in a
        /// pending folder that are not yet on the server. A database gets an entry only if it had a
        /// pending folder and reading that folder raised no exception.
        /// </summary>
        private Dictionary<string, CountSize> _dbBackupCounters;
        /// <summary>
        /// Set per database in PrepareFolder, and recomputed there after a resumed upload.
        /// FinalizeDatabaseBackup uses it to decide which temporary folder to delete or move.
        /// </summary>
        private bool _isFullBackup = false;
        /// <summary>
        /// True only when the leftover upload of an interrupted backup finished for the current
        /// database. FinalizeItemBackup then skips its own DatabaseUploaded event, because
        /// PrepareFolder already raised one for that database.
        /// </summary>
        private bool _pendingBackupUploaded = false;
        /// <summary>
        /// Incremented on each ProcessBackupsetFiles call. The failure handlers subscribed by
        /// earlier calls compare their captured id with this field and return, so only the newest
        /// call reacts to failure events.
        /// </summary>
        private int _uploadRunId;

        public MSExchangeBackupPerformer(IBackupSession session)
            : base(session)
        {
        }

        #region Template methods
        /// <summary>
        /// Fails the whole run by throwing when the credentials are missing, when the writer is
        /// unstable, or when the credentials are rejected. Each of these paths sets
        /// IsReportRequired before throwing. On success it fills _dbItemsForBackup and
        /// _dbBackupCounters and raises the run summary, then returns only the online databases.
        /// </summary>
        protected override IList<ExchangeDatabase> GetItemsToBackup()
        {
            Global.Account.AllowUploadOverAccountSize = true;

            // Both the user name and the password are required. A missing value for either one
            // stops the run before any VSS or Exchange work begins.
            if (string.IsNullOrEmpty(Session.Account.ExchangeUser) ||
                string.IsNullOrEmpty(Session.Account.ExchangePassword))
            {
                Session.IsReportRequired = true;
                throw new Exception(Common.Resources.MSExchangeBackupPerformer_RunBackup_Please_provide_credentials_for_Exchange_Management_Console_);
            }

            IList<ExchangeDatabase> itemsToBackup;

            var credentials = new WindowsCredentials(Session.Account.ExchangeUser, Session.Account.ExchangePassword);
            var repository = new ExchangeRepository(Session.Account.Login, credentials);

            // The manager is only used here to check the writer state and to list databases. The
            // using block disposes it, together with its VSS object, before counters are read.
            using (var serverManager = new ExchangeManager(new VssBackup(true, OperationTypeWriterId.ExchangeWriterId), repository))
            {
                if (!serverManager.Vss.WriterIsStable())
                {
                    Session.IsReportRequired = true;
                    throw new ServerException(string.Format(Common.Resources.MSExchangeBackupPerformer_RunBackup_Writer_is_in_faulty_state__Please_restart__0__service_or_reboot_the_computer_, serverManager.WriterName), null);
                }

                try
                {
                    // Offline databases are dropped from the list returned for backup. They remain
                    // in _dbItemsForBackup, which lets PostBackupAction report them as unavailable
                    // later.
                    itemsToBackup = serverManager.LoadDatabasesForBackup().Where(e => !e.Offline).Cast<ExchangeDatabase>().ToList();

                    _dbItemsForBackup = serverManager.GetKnownDatabases().Cast<ExchangeDatabase>().ToList();
                }
                catch (CredentialException ex)
                {
                    // Only a CredentialException is turned into a friendlier VALSAFENException.
                    // Any other exception from loading propagates unchanged.
                    Log.Error(ex, ex.Message);
                    Session.IsReportRequired = true;
                    throw new VALSAFENException(Common.Resources.MSExchangeBackupPerformer_RunBackup_Please_check_provided_credentials_for_Exchange_Management_Console);
                }
            }

            // An empty list only raises a warning and marks the report. The run continues, and the
            // summary is still raised with zero sizes.
            if (itemsToBackup.Count == 0)
            {
                Session.Bus.Event<Warn>().Raise(Common.Resources.MSExchangeBackupPerformer_RunBackup_There_are_no_databases_set_up_for_backup_or_server_is_unavailable_);
                Session.IsReportRequired = true;
            }

            // This must run before FillRcDatabases, which adds these leftover sizes to the summary
            // total. It must also run before PrepareFolder, which reports them as bytes to
            // process.
            _dbBackupCounters = GetBackupCountersFromServer(itemsToBackup);

            FillRcDatabases(itemsToBackup, _dbBackupCounters, _dbItemsForBackup);

            return itemsToBackup;
        }

        /// <summary>
        /// The summary for this type is built and raised in FillRcDatabases during
        /// GetItemsToBackup, so no summary is supplied here.
        /// </summary>
        protected override BackupSummary BuildInitialBackupSummary(IList<ExchangeDatabase> itemsToBackup)
        {
            return null;
        }

        /// <summary>
        /// Returns the prepared backupset units for one database, or null to skip it. Most checks
        /// end in null after raising an event; faulted databases and unexpected errors throw
        /// instead. Along the way it may resume and finalize an interrupted upload, and each path
        /// that reaches the manager creation step replaces _exchangeBackupManager and _isFullBackup
        /// for FinalizeItemBackup.
        /// </summary>
        protected override List<DataUnit> PrepareFolder(ExchangeDatabase itemToBackup)
        {
            Log.Debug(@"Processing database: {0}", itemToBackup.Name);
            // Reset for each database, so a flag left from a previous database cannot suppress
            // this database's DatabaseUploaded event.
            _pendingBackupUploaded = false;

            // A database set to Manually keeps that schedule; any other database takes the
            // session's schedule type for this run.
            itemToBackup.ScheduleType = itemToBackup.ScheduleType == ScheduleTypes.Manually ? ScheduleTypes.Manually : Session.ScheduleType;

            // Applies to incremental-content runs only. An unscheduled item just warns and
            // continues. A scheduled item whose known full backup date, converted to UTC, falls on
            // today's UTC date is skipped. For example, a full backup finished earlier today makes
            // a later incremental run that same day return null.
            if ((Session.BackupType & BackupType.ServerIncrementalContent) == BackupType.ServerIncrementalContent)
            {
                if (itemToBackup.ScheduleType == ScheduleTypes.Unscheduled)
                {
                    Session.Bus.Event<Warn>().Raise(Common.Resources.OldServerBackupSchedulingFound);
                }
                else
                {
                    var databaseFullBackupDateKnown = itemToBackup.FullBackupDateKnown.ToUniversalTime();
                    if (databaseFullBackupDateKnown.Date == DateTime.UtcNow.Date)
                    {
                        Session.Bus.Event<Info>().Raise(Common.Resources.SkipIncrementalDueToFullBackupToday);
                        return null;
                    }
                }
            }
            Session.ResetCancellationToken();

            // Clears the error carried from an earlier database. FinalizeDatabaseBackup and
            // ProcessFailedDatabases read Exception when building this database's failure
            // messages.
            Exception = null;

            if (Session.IsUserCanceled)
            {
                return null;
            }

            // An unscheduled database goes ahead only if IsBackupRequired reports that the
            // session's backup type needs it.
            if (itemToBackup.ScheduleType == ScheduleTypes.Unscheduled)
            {
                if (!itemToBackup.IsBackupRequired(Session.BackupType))
                {
                    return null;
                }
            }

            // Without a temp folder there is nowhere to prepare files. The database is reported as
            // failed and skipped, and no manager is created for it.
            if (string.IsNullOrEmpty(itemToBackup.TempBackupFolder))
            {
                RaiseTempFolderInvalidError(itemToBackup);
                return null;
            }

            Session.IsReportRequired = true;
            // The Manually schedule always forces a full backup. Otherwise the item decides from
            // the session's backup type.
            _isFullBackup = itemToBackup.ScheduleType == ScheduleTypes.Manually ||
                           itemToBackup.IsFullBackup(Session.BackupType);
            Log.Debug(@"isFullBackup={0}", _isFullBackup);
            // Releases the previous database's manager and VSS object before this database gets
            // its own manager and VssBackup.
            DisposeVss();
            _exchangeBackupManager = CreateBackupManager(new VssBackup(true, OperationTypeWriterId.ExchangeWriterId),
                                                          itemToBackup, _isFullBackup);

            // A faulted database throws instead of returning null, so the error leaves
            // PrepareFolder through the caller's error path.
            if (_exchangeBackupManager.IsDbInFaultedState())
            {
                throw new Exception(string.Format(Common.Resources.ExchangeBackupManager_Unable_To_Backup_Database__0__because_it_is_in_failed_state_, itemToBackup.Name));
            }

            // A non-empty pending folder means an earlier backup of this database stopped before
            // its upload finished.
            var pendingBackupFolder = _exchangeBackupManager.GetPendingBackupFolder();
            var pendingBackupExist = !string.IsNullOrEmpty(pendingBackupFolder);

            Session.Bus.Event<DatabaseBackupStarted>().Raise(itemToBackup.Name, itemToBackup.Size);

            Log.Debug(@"Unfinished backup (pendingBackupExist)={0}", pendingBackupExist);

            // There are three possible outcomes. If the leftover upload finishes, the last backup
            // is finalized, the database is reported as uploaded, and a new backup follows. If it
            // fails, DatabaseFailed is raised and the database is skipped. If there are no
            // leftovers, a full backup is forced and a warning is raised.
            if (pendingBackupExist)
            {
                CountSize countSize;
                // No entry exists when reading the pending folder failed in GetItemsToBackup, so
                // no byte count is raised in that case.
                if (_dbBackupCounters.TryGetValue(itemToBackup.Name, out countSize))
                {
                    Session.Bus.Event<BytesToProcess>().Raise(countSize.Size);
                }

                bool preBackupFinished = false;
                bool backupInconsistent = false;
                try
                {
                    preBackupFinished = PreBackupUploadFilesFromPreviousBackup(pendingBackupFolder, itemToBackup, _exchangeBackupManager);
                    if (preBackupFinished)
                    {
                        FinalizeLastBackup(itemToBackup, _exchangeBackupManager, pendingBackupFolder);
                    }
                    // Recomputed after FinalizeLastBackup has refreshed the item's known backup
                    // dates. As in the first computation, a Manually schedule forces a full backup.
                    _exchangeBackupManager.IsFullBackup = _isFullBackup = itemToBackup.ScheduleType == ScheduleTypes.Manually ||
                                                                          itemToBackup.IsFullBackup(Session.BackupType);
                }
                catch (MSExchangeBackupInconsistentException)
                {
                    // PreBackupUploadFilesFromPreviousBackup throws this exception when no
                    // leftover files remain. The interrupted chain cannot be completed, so a full
                    // backup is forced on both this class and the manager.
                    Log.Info(@"Prepare new backup (retry).");
                    _isFullBackup = true;
                    _exchangeBackupManager.IsFullBackup = true;
                    backupInconsistent = true;
                }
                catch (Exception ex)
                {
                    // Any other failure is recorded in the statistics for this database and then
                    // rethrown.
                    Session.Statistics.AddFail(itemToBackup.Name, string.Format(Common.Resources.ExchangeBackupManager_CopyFilesToTemporaryLocation_Database__0__backup_couldn_t_be_performed_due_to___1_, itemToBackup.Name, ex.Message));
                    throw;
                }
                if (Session.IsUserCanceled) return null;
                Session.NetworkManager.LogoutNetworkService();
                Session.Bus.Event<FileStatusChanged>().Raise(string.Empty, FileStatus.Done);
                // Stays false on the inconsistent path. If the upload did not finish and the
                // backup is consistent, the method returns below, so a true value always means the
                // leftovers were uploaded.
                _pendingBackupUploaded = !backupInconsistent;

                if (preBackupFinished)
                {
                    // The third value is the leftover size counted in GetItemsToBackup, or 0 when
                    // no counter exists for this database.
                    Session.Bus.Event<DatabaseUploaded>().Raise(
                        itemToBackup.ServerUnit.Name + Constants.StorePathSeparator + itemToBackup.Name,
                        itemToBackup.Size,
                        _dbBackupCounters.ContainsKey(itemToBackup.Name) ? _dbBackupCounters[itemToBackup.Name].Size : 0L);
                }
                else
                {
                    // The leftover upload failed, but the backup is consistent. The pending folder
                    // record is left untouched, so the next run finds it and tries the resume
                    // again.
                    if (!backupInconsistent)
                    {
                        Session.Bus.Event<DatabaseFailed>().Raise(itemToBackup.Name,
                            string.Format(Common.Resources.MSExchangeBackupPerformer_RunBackup_Error_occured_during_database_reupload));
                        return null;
                    }

                    Session.Bus.Event<Warn>().Raise(string.Format(
                        Common.Resources.MSExchangeBackupPerformer_UploadPendingFilesFromPreviousBackup_BackupInconsistent__0__1_EventMsg,
                        itemToBackup.ServerUnit.Name, itemToBackup.Name));
                }

                // FinalizeLastBackup may have refreshed the item's dates, so an unscheduled
                // database is checked again before a new backup starts.
                if (itemToBackup.ScheduleType == ScheduleTypes.Unscheduled)
                {
                    if (!itemToBackup.IsBackupRequired(Session.BackupType))
                    {
                        return null;
                    }
                }
            }

            Session.ResetCancellationToken();

            // Built after any recomputation above, so the full or incremental wording matches the
            // backup that actually runs.
            string backupMsg = string.Format(
                Common.Resources.MSExchangeBackupPerformer_RunBackup_Starting__0__backup_of__1___2__database,
                    (_isFullBackup ? Common.Resources.MSExchangeBackupPerformer_RunBackup_a_full : Common.Resources.MSExchangeBackupPerformer_RunBackup_an_Incremental),
                    itemToBackup.ServerUnit.Name,
                    itemToBackup.Name);

            Session.Bus.Event<Info>().Raise(backupMsg);

            // The purge runs even after a successful resume. If it fails, the database is skipped
            // with a warning rather than backed up on top of a pending folder.
            if (!PurgePendingBackupFolder(_exchangeBackupManager, itemToBackup.ServerUnit.Name, itemToBackup.Name))
            {
                return null;
            }

            if (Session.IsUserCanceled) return null;

            // A database with circular logging enabled is reported as failed and skipped.
            // ProcessCircularLoggingEnabled also resets its last full backup date.
            if (itemToBackup.CircularLoggingEnabled)
            {
                ProcessCircularLoggingEnabled(itemToBackup);
                return null;
            }

            IEnumerable<ExchangeBackupsetFile> files = null;
            try
            {
                // CheckIfNoFilesForEmptyBackup only reports an empty set. With an empty set,
                // First() below throws InvalidOperationException, which the catch records and
                // rethrows.
                files = _exchangeBackupManager.GetBackupsetFiles();
                CheckIfNoFilesForEmptyBackup(files, itemToBackup);

                // Network share connections are opened using only the first file's path.
                Session.NetworkManager.OpenConnectionsForNetShareFolders(new[] { files.First().Path() });

                LogTempFileExist(files);

                // Drops files that do not exist, and ToList fixes the filtered set so it is not
                // re-evaluated later.
                files = files.Where(e => e.Exists()).ToList();
            }
            catch (Exception ex)
            {
                // Every failure is recorded in the statistics. Only BackupCanceledException is
                // swallowed; every other exception is rethrown after the finally block runs.
                Session.Statistics.AddFail(itemToBackup.Name, string.Format(Common.Resources.ExchangeBackupManager_CopyFilesToTemporaryLocation_Database__0__backup_couldn_t_be_performed_due_to___1_, itemToBackup.Name, ex.Message));
                if (!(ex is BackupCanceledException)) throw;
            }
            finally
            {
                // Runs on every path out of the try block, so the VSS backup is finalized before
                // the files are returned or the exception leaves.
                _exchangeBackupManager.FinalizeVssBackup();
            }

            if (Session.IsUserCanceled) return null;

            // Retention is applied here, before the files are returned. FinalizeDatabaseBackup
            // applies it again after a fully successful upload.
            RetentionPolicyManager.ApplyRetentionPolicy(itemToBackup, Session);

            Session.Bus.Event<Info>().Raise(Common.Resources.MSExchangeBackupPerformer_RunBackup_Uploading___EventMsg);

            return files.Cast<DataUnit>().ToList();
        }

        /// <summary>
        /// Runs the base finalization, reports the upload when appropriate, cleans up temporary
        /// files, and records the backup date. It relies on _exchangeBackupManager and
        /// _isFullBackup still belonging to this database.
        /// </summary>
        protected override void FinalizeItemBackup(bool uploaded, IEnumerable<DataUnit> files, ExchangeDatabase itemToBackup, long failedDuringCurrentDbBackup)
        {
            base.FinalizeItemBackup(uploaded, files, itemToBackup, failedDuringCurrentDbBackup);

            // Skipped after a finished resume, since PrepareFolder already raised DatabaseUploaded
            // for this database. The uploaded size is the sum of the files' current lengths on
            // disk.
            if (!_pendingBackupUploaded && !Session.IsUserCanceled && uploaded)
            {
                Session.Bus.Event<DatabaseUploaded>().Raise(
                    string.Format(Common.Resources.MSExchangeBackupPerformer_RunBackup__0___1_EventMsg, itemToBackup.ServerUnit.Name,
                                  itemToBackup.Name),
                    itemToBackup.Size,
                    files.Sum(u => new FileInfo(u.Path()).Length));
            }

            FinalizeDatabaseBackup(uploaded, files, itemToBackup, failedDuringCurrentDbBackup, _exchangeBackupManager, _isFullBackup);

            // Called whether or not the upload succeeded.
            _exchangeBackupManager.SaveLastBackupDate();
        }

        /// <summary>
        /// Reports the failed database under its database file path when one is set, and under its
        /// name otherwise.
        /// </summary>
        protected override void OnItemProcessingError(ExchangeDatabase itemToBackup, Exception ex)
        {
            Log.Error(ex, "OnItemProcessingError. BackupType: {0}", Session.BackupType);

            var args = new FileArgs(!string.IsNullOrEmpty(itemToBackup.DatabaseFile) ? itemToBackup.DatabaseFile : itemToBackup.Name,
                                    itemToBackup.Size, itemToBackup.ModificationTime, ex.Message);

            Session.Bus.Event<FileFailed>().Raise(args);

            Session.Bus.Event<Error>().Raise(ex.FriendlyMessage());
        }

        /// <summary>
        /// Disposes the manager left by the last database, then reports selected databases that
        /// never reached PrepareFolder because they were offline.
        /// </summary>
        protected override void PostBackupAction(IList<ExchangeDatabase> itemsToBackup)
        {
            DisposeVss();
            SkipOfflineDatabaseAndCount(itemsToBackup);
        }
        #endregion

        #region Overridden methods

        /// <summary>
        /// Returns true only when the user did not cancel and no batch failed. A cancel returns
        /// false at once without the warning. A failure marks the result but lets later batches
        /// continue, and ends in a single warning that carries the last failure's message.
        /// </summary>
        protected override bool ProcessBackupsetFiles(ExchangeDatabase itemToBackup, List<DataUnit> backupsetUnits, ICloud cloud, IBackupSession session = default(IBackupSession), IBackupsetFilter filter = default(IBackupsetFilter))
        {
            bool failed = false;
            // Replaced every time failed is set, so the warning below never shows this empty
            // exception.
            var failedException = new Exception();
            var runId = ++_uploadRunId;

            // Both handlers capture this call's runId. Handlers left subscribed by earlier calls
            // see a newer _uploadRunId and return without touching their own flags.
            Session.Bus.Event<ProtectFileFailed>().Subscribe(e =>
            {
                if (runId != _uploadRunId) return;
                failed = true;
                Session.StopUpload();
                failedException = new ServerTooBusyException("GSA busy, waiting for free space");
            });

            Session.Bus.Event<FileFailed>().Subscribe(e =>
            {
                if (runId != _uploadRunId) return;
                failed = true;
                Session.StopUpload();
                failedException = new ServerTooBusyException("GSA busy, waiting for free space");
            });

            // NullBackupFilter passes every unit through. NextFiles yields the units in batches,
            // and each batch is fingerprinted and protected before the next one is read.
            var fileEnumerator = new FileEnumerator(backupsetUnits, new NullBackupFilter(), Session.Bus);
            foreach (var files in fileEnumerator.NextFiles(_mftReadBufferDefaultSize,
                                                           _mftReadEntriesLimitSizeForIncomplete,
                                                           _mftReadEntriesLimitCountForIncomplete,
                                                           new FileErrorHandler(Session.Bus)))
            {
                if (Session.IsUserCanceled)
                {
                    return false;
                }

                try
                {
                    var fingerprints = new List<Fingerprint>();
                    foreach (var file in files)
                    {
                        if (Session.IsUserCanceled)
                        {
                            return false;
                        }
                        // Each fingerprint is stored on its unit and also collected for the batch.
                        fingerprints.Add(file.Fingerprint = Session.FingerprintCalculator.Compute(file));
                    }

                    if (Session.IsUserCanceled)
                    {
                        return false;
                    }

                    // A false result marks the run as failed and stops the upload. The loop still
                    // moves on to the next batch.
                    if (!cloud.ProtectAndWaitForPendingUploads(fingerprints))
                    {
                        failed = true;
                        Session.StopUpload();
                        failedException = new ServerTooBusyException("GSA busy, waiting for free space");
                    }
                }
                catch (Exception ex)
                {
                    // An exception in one batch is logged and recorded, and enumeration continues
                    // with the next batch.
                    Log.Error(ex);
                    failed = true;
                    failedException = ex;
                }
            }
            if (failed)
            {
                var reportMsg = string.Format(Common.Resources.MSExchangeBackupPerformer_Upload_Couldn_t_upload_all__0__data___1_EventMsg,
                    BackupType.Exchange.Description(),
                    failedException.FriendlyMessage());
                Session.Bus.Event<Warn>().Raise(reportMsg);
            }

            return !Session.IsUserCanceled && !failed;
        }

        #endregion

        /// <summary>
        /// Safe to call repeatedly: the field is cleared after disposal, so a second call does
        /// nothing.
        /// </summary>
        private void DisposeVss()
        {
            if (_exchangeBackupManager != null)
            {
                _exchangeBackupManager.Dispose();
                _exchangeBackupManager = null;
            }
        }

        /// <summary>
        /// Returns true when there is no pending folder or the purge succeeds. A
        /// CommunicationException while the internet is down waits and retries with no retry limit.
        /// A CommunicationException while it is up, or any other exception, leads to a warning and
        /// a false result.
        /// </summary>
        private bool PurgePendingBackupFolder(ExchangeBackupManager exchangeBackupManager, string serverName, string databaseName)
        {
            Session.Bus.Event<Info>().Raise(string.Format(Common.Resources.MSExchangeBackupPerformer_PurgePendingFolder_Running_cloud_cleanup_for__0___1_, serverName, databaseName));

            var pendingFolder = exchangeBackupManager.GetPendingBackupFolder();
            if (string.IsNullOrEmpty(pendingFolder))
            {
                Log.Debug(@"There is no pending backup folder to purge.");
                return true;
            }

            Exception purgeException;
            while (true)
            {
                try
                {
                    exchangeBackupManager.PurgePendingBackupFolder(pendingFolder);
                    return true;
                }
                catch (CommunicationException ex)
                {
                    if (InternetService.IsUp)
                    {
                        purgeException = ex;
                        break;
                    }

                    // Waits using the session's termination token, then the loop retries the
                    // purge.
                    InternetService.Wait(Session.BackupTerminationToken);
                    Log.Debug(@"Retrying pending backup folder cleanup.");
                }
                catch (Exception ex)
                {
                    purgeException = ex;
                    break;
                }
            }

            Log.Error(purgeException, @"Couldn't purge pending backup folder: {0}", pendingFolder);
            var message = string.Format(Common.Resources.MSExchangeBackupPerformer_PurgePendingFolder_Couldn_t_complete_cleanup_for__0__1__2_EventMsg,
                serverName, databaseName, purgeException.Message);
            Session.Bus.Event<Warn>().Raise(message);
            return false;
        }

        /// <summary>
        /// Picks one of three outcomes. If the upload did not happen and files exist, the database
        /// is treated as failed. If the upload happened with zero failures, cleanup and success
        /// handling run. Anything else is a partial failure. For example, uploaded with 3 failed
        /// files takes the last branch, and so does a failed upload with null files.
        /// </summary>
        private void FinalizeDatabaseBackup(bool uploaded, IEnumerable<DataUnit> files, ServerDatabase database, long failedDuringCurrentDbBackup,
            ExchangeBackupManager exchangeBackupManager, bool isFullBackup)
        {
            Log.Debug(@"FinalizeDatabaseBackup started.");

            if (!uploaded && files != null)
            {
                ProcessFailedDatabases(database);
            }
            else if (uploaded && failedDuringCurrentDbBackup == 0L)
            {
                // Cleanup runs before SetBackupSucceeded.
                CleanupTemporaryBackupFolder(database, exchangeBackupManager, isFullBackup);
                exchangeBackupManager.SetBackupSucceeded();
                RetentionPolicyManager.ApplyRetentionPolicy(database, Session);
                Session.NetworkManager.LogoutNetworkService();
            }
            else
            {
                // If nothing reached the temporary location, the temp folder is removed and the
                // pending record is cleared. The next run then starts a new backup instead of
                // resuming an empty one.
                if (!exchangeBackupManager.AnyFileWasUploadedToTempLocation)
                {
                    Log.Debug(@"No file was uploaded to temporary location. Cleaning up.");
                    CleanupTemporaryBackupFolder(database, exchangeBackupManager, isFullBackup);
                    exchangeBackupManager.ClearPendingBackupFolder();
                }

                var message = string.Format(Common.Resources.MSExchangeBackupPerformer_FinalizeDatabaseBackup_Couldn_t_backup_all_data_for__0__1__database__Backup_will_be_performed_next_time_uploader_run_EventMsg,
                    database.ServerUnit.Name, database.Name);
                Session.Bus.Event<Error>().Raise(message);

                // Empty when no error was recorded for this database, as happens after a cancel.
                var exceptionMessage = Exception != null ? Exception.Message : string.Empty;
                if (!Session.IsUserCanceled)
                {
                    Session.Bus.Event<DatabaseFailed>().Raise(database.Name,
                        string.Format(Common.Resources.MSExchangeBackupPerformer_CleanupFailedBackup__0__Database_backup_failed___1_EventMsg,
                            BackupOptionDescription.Get(Session.BackupOption), exceptionMessage));
                }
            }

            Log.Debug(@"FinalizeDatabaseBackup finished.");
        }

        /// <summary>
        /// Without a local copy, it deletes the backup's temp folder, or that folder's parent for
        /// an incremental backup. With a local copy, a full backup first removes the old local
        /// copy, then the temp files are moved into the local copy folder and the database's temp
        /// folder is deleted. A missing directory only raises a warning; other errors propagate.
        /// </summary>
        private void CleanupTemporaryBackupFolder(ServerDatabase database, ExchangeBackupManager exchangeBackupManager, bool isFullBackup)
        {
            Log.Debug(@"Cleaning up temporary backup folder.");

            string localCopyFolder = string.Empty;
            string tempFolder = string.Empty;
            try
            {
                tempFolder = ExchangeBackupManager.GetTempFolderPath(exchangeBackupManager.CloudFolderPath, database);
                tempFolder = Session.NetworkManager.GetUncFromMappedPath(tempFolder);

                if (!database.KeepLatestBackupLocal)
                {
                    if (!isFullBackup)
                    {
                        // TrimEnd makes GetDirectoryName return the real parent. For example,
                        // "T:\a\b\" becomes "T:\a\b" and then "T:\a"; without the trim, it would
                        // only lose the trailing separator.
                        tempFolder = Path.GetDirectoryName(tempFolder.TrimEnd(Path.DirectorySeparatorChar));
                    }
                    DirectorySafe.Delete(tempFolder, true);
                    return;
                }

                localCopyFolder = ExchangeBackupManager.GetLocalCopyFolderPath(database.Name, database);
                localCopyFolder = Session.NetworkManager.GetUncFromMappedPath(localCopyFolder);

                // Only a full backup clears the existing local copy, so incremental files
                // accumulate alongside the last full backup.
                if (isFullBackup && Directory.Exists(localCopyFolder))
                {
                    DirectorySafe.Delete(localCopyFolder, true);
                }

                // The target folder is derived from the temp folder path, not from the database
                // root computed above.
                localCopyFolder = ExchangeBackupManager.GetLocalCopyFolderPath(tempFolder);

                if (!Directory.Exists(localCopyFolder))
                {
                    Directory.CreateDirectory(localCopyFolder);
                }

                foreach (var file in new DirectoryInfo(tempFolder).GetFiles())
                {
                    File.Move(file.FullName, Path.Combine(localCopyFolder, file.Name));
                }

                // This temp path is built from the database name, not from CloudFolderPath as in
                // the first computation.
                DirectorySafe.Delete(ExchangeBackupManager.GetTempFolderPath(database.Name, database), true);
            }
            catch (System.IO.DirectoryNotFoundException ex)
            {
                // The warning names both folders, so the files can be moved by hand.
                Log.Error(ex);
                Session.Bus.Event<Warn>().Raise(string.Format(
                    Common.Resources.MSExchangeBackupPerformer_CleanupTemporaryBackupFolder_Couldn_t_create_Backup_Local_Copy_at___0___Check_permissions_please__You_can_move_files_manually_from__1_EventMsg,
                    localCopyFolder, tempFolder));
            }
        }

        /// <summary>
        /// Compares database IDs case-insensitively, and the HashSet merges duplicate IDs. For
        /// example, with {A, B, C} selected and {a, C} online, only B's name is reported. Each
        /// missing database gets a DatabaseBackupStarted event with size 0 followed by
        /// DatabaseUnavailable.
        /// </summary>
        private void SkipOfflineDatabaseAndCount(IEnumerable<ServerDatabase> itemsToBackup)
        {
            var availableDatabaseIds = new HashSet<string>(itemsToBackup.Select(e => e.DatabaseID), StringComparer.OrdinalIgnoreCase);

            string[] unavailableDatabases = new HashSet<string>(_dbItemsForBackup.Where(e => e.SelectedForBackup).Select(e => e.DatabaseID), StringComparer.OrdinalIgnoreCase)
                .Where(id => !availableDatabaseIds.Contains(id))
                .ToArray()
                .Select(id => _dbItemsForBackup
                    .Where(e => string.Compare(e.DatabaseID, id, StringComparison.OrdinalIgnoreCase) == 0)
                    .Select(e => e.Name)
                    .FirstOrDefault())
                .ToArray();

            if (unavailableDatabases.Any())
            {
                var databaseNames = string.Join(@", ", unavailableDatabases);
                Session.Bus.Event<Error>().Raise(string.Format(Common.Resources.MSExchangeBackupPerformer_CheckOfflineDatabases_Following_databases_are_not_available___0_, databaseNames));

                foreach (var databaseName in unavailableDatabases)
                {
                    Session.Bus.Event<DatabaseBackupStarted>().Raise(databaseName, 0L);
                    Session.Bus.Event<DatabaseUnavailable>().Raise(databaseName);
                }
            }
        }

        /// <summary>
        /// Looks up the server's copy of a pending folder. Full-backup folders, whose name contains
        /// the prefix, sit directly under the database unit; other folders sit under a parent
        /// folder named after the local parent directory. Returns the bare file names and fills
        /// filesFromServer with the matching units. Any missing level yields an empty result.
        /// </summary>
        private IEnumerable<string> GetBackupFilesFromServer(string folder, ServerDatabase database, out List<DataUnit> filesFromServer)
        {
            IEnumerable<string> result = Enumerable.Empty<string>();
            filesFromServer = new List<DataUnit>();

            // Refreshed before reading systems, called with a 10-second timeout value and 3 as the
            // other argument.
            RecoveryService.TryRefresh(Session.Account, TimeSpan.FromSeconds(10d), 3);

            var machineName = Environment.MachineName;
            // This machine is matched by name, ignoring case. The lookups for the database and
            // folder below are also case-insensitive.
            var system = new RecoveryStore(null).GetSystems(null)
                .FirstOrDefault(e => e.Name.Equals(machineName, StringComparison.OrdinalIgnoreCase));
            if (system == null)
            {
                Log.Warn(@"System {0} was not found on server.", machineName);
                return Enumerable.Empty<string>();
            }

            var databaseUnit = system.Children(true, null)
                .FirstOrDefault(e => e.Name.Equals(database.Name, StringComparison.OrdinalIgnoreCase));
            if (databaseUnit == null)
            {
                return result;
            }

            if (Path.GetFileName(folder).Contains(Constants.GsaLastFullBackupFolderPrefix))
            {
                var backupFolderUnit = databaseUnit.Children(true, null)
                    .FirstOrDefault(e => e.Name.Equals(Path.GetFileName(folder), StringComparison.OrdinalIgnoreCase));
                if (backupFolderUnit == null)
                {
                    return result;
                }

                filesFromServer.AddRange(backupFolderUnit.Children(false, null));
                result = backupFolderUnit.Children(false, null).Select(e => Path.GetFileName(e.Name));
            }
            else
            {
                string parentFolderName = Directory.GetParent(folder).Name;
                var parentFolderUnit = databaseUnit.Children(true, null)
                    .FirstOrDefault(e => e.Name.Equals(parentFolderName, StringComparison.OrdinalIgnoreCase));
                if (parentFolderUnit == null)
                {
                    return result;
                }

                var backupFolderUnit = parentFolderUnit.Children(true, null)
                    .FirstOrDefault(e => e.Name.Equals(Path.GetFileName(folder), StringComparison.OrdinalIgnoreCase));
                if (backupFolderUnit == null)
                {
                    return result;
                }

                // The collected units are the backup folder's own, the same folder that supplies
                // the names below.
                filesFromServer.AddRange(backupFolderUnit.Children(false, null));
                result = backupFolderUnit.Children(false, null).Select(e => Path.GetFileName(e.Name));
            }

            return result;
        }

        /// <summary>
        /// Raises the error and also a FileFailed event for the database, using the server and
        /// database name as its path.
        /// </summary>
        private void RaiseTempFolderInvalidError(ExchangeDatabase itemToBackup)
        {
            Session.Bus.Event<Error>().Raise(Common.Resources.TempFolder_NotSetOrInvalid);

            Session.Bus.Event<FileFailed>().Raise(new FileArgs(itemToBackup.ServerUnit.Name + Constants.StorePathSeparator + itemToBackup.Name,
                itemToBackup.Size, itemToBackup.ModificationTime, Common.Resources.TempFolder_NotSetOrInvalid));
        }

        /// <summary>
        /// The summary count is the number of selected known databases. The summary size is the
        /// online databases' sizes plus the leftover sizes from pending folders. For example,
        /// online sizes 40 and 60 plus one leftover of 5 give 105. Unchanged totals are filled only
        /// for unscheduled sessions; otherwise they stay as a new CountSize.
        /// </summary>
        private void FillRcDatabases(IList<ExchangeDatabase> itemsToBackup, Dictionary<string, CountSize> dbBackupCounters,
                IList<ExchangeDatabase> knownDatabases)
        {
            var selectedDatabases = knownDatabases.Where(e => e.SelectedForBackup);

            CountSize countFilesUnchanged = new CountSize();

            if (Session.ScheduleType == ScheduleTypes.Unscheduled)
            {
                // Unchanged means the database would be skipped by IsBackupRequired for this
                // backup type.
                var unchangedItems = itemsToBackup.Where(e => !e.IsBackupRequired(Session.BackupType)).ToList();
                var countFilesUnchangedCount = unchangedItems.Count;
                var countFilesUnchangedSize = unchangedItems.Sum(e => e.Size);

                countFilesUnchanged = new CountSize { Count = countFilesUnchangedCount, Size = countFilesUnchangedSize };

            }

            var countOfFilesUploading = itemsToBackup.Sum(e => e.Size) + dbBackupCounters.Sum(e => e.Value.Size);
            var totalFilesCount = selectedDatabases.Count();

            var countFilesTotal = BuildBackupSummary(totalFilesCount, countOfFilesUploading);

            countFilesTotal.FilesUnchanged = countFilesUnchanged;

            Session.Bus.Event<BackupSummaryEvent>().Raise(countFilesTotal);
        }

        /// <summary>
        /// Combines the account and session settings with the given count and size into FilesTotal.
        /// No other totals are set here.
        /// </summary>
        private BackupSummary BuildBackupSummary(long totalFilesCount, long countOfFilesUploading)
        {
            return new BackupSummary
            {
                AccountName = Session.Account.Login,
                BackupType = Session.BackupType,
                BackupTypeDescription = BackupOptionDescription.Get(Session.BackupOption),
                StartTime = Session.StartTime,
                EndTime = Session.EndTime,
                FilesTotal = new CountSize
                {
                    Count = totalFilesCount,
                    Size = countOfFilesUploading
                },
            };
        }

        /// <summary>
        /// Completes an interrupted backup after its leftovers were uploaded, and does nothing if
        /// the user canceled. PurgeLocalCopyTempFolder must run before SavePendingFolder clears the
        /// record, because it reads the pending folder from the manager. The dates fetched from the
        /// server then become the known dates, and only the date type matching the folder kind is
        /// saved.
        /// </summary>
        private void FinalizeLastBackup(ExchangeDatabase itemToBackup, ExchangeBackupManager exchangeBackupManager, string pendingBackupFolder)
        {
            if (!Session.IsUserCanceled)
            {
                PurgeLocalCopyTempFolder(itemToBackup, exchangeBackupManager);

                exchangeBackupManager.SavePendingFolder(string.Empty);
                exchangeBackupManager.SetActualDatabaseDates();
                itemToBackup.FullBackupDateKnown = itemToBackup.FullBackupDateFromServer;
                itemToBackup.IncrementalBackupDateKnown = itemToBackup.IncrementalBackupDateFromServer;

                // A pending folder whose name contains the full-backup prefix belonged to a full
                // backup; any other name means an incremental backup.
                var isFullBackup = Path.GetFileName(pendingBackupFolder).Contains(Constants.GsaLastFullBackupFolderPrefix);
                if (isFullBackup)
                {
                    if (itemToBackup.FullBackupDateKnown != default(DateTime))
                        exchangeBackupManager.SaveActualDatabaseBackupDate(true);
                }

                if (!isFullBackup)
                {
                    if (itemToBackup.IncrementalBackupDateKnown != default(DateTime))
                        exchangeBackupManager.SaveActualDatabaseBackupDate(false);
                }
            }
        }

        /// <summary>
        /// Reports the database through FileFailed, DatabaseFailed, Error and the log, then resets
        /// its last full backup date to DateTime.MinValue.
        /// </summary>
        private void ProcessCircularLoggingEnabled(ExchangeDatabase itemToBackup)
        {
            var message = string.Format(Common.Resources.MSExchangeBackupPerformer_LogCircularLoggingEnabled_Exchange_database__0___1___has_circular_logging_enabled__This_option_should_be_disabled_in_exchange_management_console_to_perform_incremental_backups_, itemToBackup.ServerUnit.Name, itemToBackup.Name);

            var warning = new FileArgs(itemToBackup.ServerUnit.Name + Constants.StorePathSeparator + itemToBackup.Name, itemToBackup.Size, DateTime.Now, message);

            Session.Bus.Event<FileFailed>().Raise(warning);

            Session.Bus.Event<DatabaseFailed>().Raise(itemToBackup.Name, message);

            Session.Bus.Event<Error>().Raise(message);

            Log.Error(message);

            new ExchangeRepository(Session.Account.Login, new WindowsCredentials("user", "password")).SaveLastFullBackupDate(itemToBackup, DateTime.MinValue);
        }

        /// <summary>
        /// Does nothing unless the log setting is on. When it is on, it logs each file path.
        /// </summary>
        private void LogTempFileExist(IEnumerable<ExchangeBackupsetFile> backupsetFile)
        {
            if (!Context.I.LogManager.LogSettings.LogExchangeTempFileExists)
            {
                return;
            }

            foreach (var file in backupsetFile)
            {
                Log.Info("Temp file {0}", file.Path());
            }
        }

        /// <summary>
        /// Only reports an empty set through an Error event and the log. It does not stop the
        /// caller.
        /// </summary>
        private void CheckIfNoFilesForEmptyBackup(IEnumerable<ExchangeBackupsetFile> backupsetFile, ExchangeDatabase exchangeDb)
        {
            if (!backupsetFile.Any())
            {
                var message = string.Format(Common.Resources.MSExchangeBackupPerformer_LogNoFiles_Error_occured_when_preparing_for_backup_database__0___1_EventMsg,
                    exchangeDb.ServerUnit.Name, exchangeDb.Name);

                Session.Bus.Event<Error>().Raise(message);

                Log.Error(@"There are no files matching current selection criteria. BackupType: {0}. DbPath: {1}. DbName: {2}.", Session.BackupType, exchangeDb.ServerUnit.Name, exchangeDb.Name);
            }
        }

        /// <summary>
        /// Logs on as the network service if it is not already running as one, collects the
        /// counters, and then always logs out, even when it did not log on here.
        /// </summary>
        private Dictionary<string, CountSize> GetBackupCountersFromServer(IEnumerable<ExchangeDatabase> itemsToBackup)
        {
            var dbBackupCounters = new Dictionary<string, CountSize>();

            var credentials = new WindowsCredentials(Session.Account.ExchangeUser ?? "user", Session.Account.ExchangePassword);
            ServerRepository repository = new ExchangeRepository(Session.Account.Login, credentials);
            if (!Session.NetworkManager.IsAsNetworkService())
            {
                Session.NetworkManager.LogonNetworkService();
            }

            foreach (var exdb in itemsToBackup)
            {
                GetCountSizeFromExchangeDatabase(exdb, repository, dbBackupCounters);
            }

            Session.NetworkManager.LogoutNetworkService();
            return dbBackupCounters;
        }

        // Get count and size of files in temporary backup folder
        private void GetCountSizeFromExchangeDatabase(ExchangeDatabase exdb, ServerRepository repository, Dictionary<string, CountSize> dbBackupCounters)
        {
            // Any failure, including the Win32 and access errors that are first recorded in
            // statistics and rethrown, is only logged. The database then has no counter entry.
            try
            {
                string folder = repository.LoadPendingBackupFolder(exdb);

                if (!string.IsNullOrEmpty(folder))
                {
                    // The leading separator is trimmed before the folder is combined into the temp
                    // path.
                    var tempFolder = ExchangeBackupManager.GetTempFolderPath(folder.TrimStart(Path.DirectorySeparatorChar), exdb);
                    try
                    {
                        if (tempFolder.IsUnc() || !PathUtils.IsLocal(tempFolder))
                        {
                            tempFolder = Session.NetworkManager.GetUncFromMappedPath(tempFolder);
                            Session.NetworkManager.OpenConnectionsForNetShareFolders(new[] { tempFolder });
                        }
                    }
                    catch (System.ComponentModel.Win32Exception ex)
                    {
                        Session.Statistics.AddFail(exdb.Name, string.Format(Common.Resources.ExchangeBackupManager_CopyFilesToTemporaryLocation_Database__0__backup_couldn_t_be_performed_due_to___1_, exdb.Name, ex.Message));
                        throw;
                    }
                    catch (UnauthorizedAccessException ex)
                    {
                        Session.Statistics.AddFail(exdb.Name, string.Format(Common.Resources.ExchangeBackupManager_CopyFilesToTemporaryLocation_Database__0__backup_couldn_t_be_performed_due_to___1_, exdb.Name, ex.Message));
                        throw;
                    }

                    // Counts only the local files not yet on the server. This call also deletes
                    // server units, just as the upload path does.
                    var files = GetBackupFilesFromExchangePendingFolder(folder, exdb);

                    // Add throws if the same database name appears twice. The outer catch logs
                    // that, and the first entry is kept.
                    dbBackupCounters.Add(exdb.Name,
                        new CountSize { Count = files.Count(), Size = files.Sum(f => new FileInfo(f).Length) });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "CollectTempFilesCountSize ex.Message: {0}", exdb.Name);
            }
        }

        /// <summary>
        /// Uploads the local files of an interrupted backup that the server does not have yet.
        /// Returns the upload result, and throws MSExchangeBackupInconsistentException when there
        /// are no such files. Network service logon happens up front, and logout always runs in the
        /// finally block.
        /// </summary>
        private bool PreBackupUploadFilesFromPreviousBackup(string folder, ExchangeDatabase exchangeDb, ExchangeBackupManager exchangeBackupManager)
        {
            Log.Info(@"Trying to upload unprocessed files from interrupted backup.");

            if (!Session.NetworkManager.IsAsNetworkService())
            {
                Session.NetworkManager.LogonNetworkService();
            }

            try
            {
                string[] backupFiles = GetBackupFilesFromExchangePendingFolder(folder, exchangeDb);

                Log.Debug(@"Number of backup files: {0}", backupFiles.Count());

                if (backupFiles.Any())
                {
                    Session.Bus.Event<Info>().Raise(string.Format(
                      Common.Resources.MSExchangeBackupPerformer_UploadPendingFilesFromPreviousBackup_Resume_uploading_interrupted_previous_backup__0__1_EventMsg, exchangeDb.ServerUnit.Name, exchangeDb.Name));
                }
                else
                {
                    throw new MSExchangeBackupInconsistentException();
                }

                // Data files
                var filesManual = new List<DataUnit>();

                foreach (string file in backupFiles)
                {
                    var fileName = Path.GetFileName(file);
                    string destination = Path.Combine(folder, fileName);
                    // Each leftover is re-wrapped as a full-option backupset file whose
                    // destination is the same name inside the pending folder.
                    ExchangeBackupsetFile backupSetFile = new ExchangeBackupsetFile(file, destination, exchangeBackupManager.Vss) { BackupOption = BackupOption.Full };
                    filesManual.Add(backupSetFile);
                }

                if (filesManual.Count == 0)
                {
                    Log.Error(@"There are no files matching current selection criteria. BackupType: {0}. DbPath: {1}. DbName: {2}.", Session.BackupType, exchangeDb.ServerUnit.Name, exchangeDb.Name);
                }

                Session.Bus.Event<Info>().Raise(Common.Resources.MSExchangeBackupPerformer_RunBackup_Uploading___EventMsg);

                bool result;
                // A cloud connection is created just for this resume and disposed when the upload
                // ends.
                using (var cloud = CreateCloud())
                {
                    result = ProcessBackupsetFiles(exchangeDb, filesManual, cloud);
                }
                Log.Debug(result ? @"Upload task resolved successfully" : @"Upload task failed");

                if (result)
                {
                    string lastFolder = Path.GetFileName(folder);
                    if (lastFolder != null && !Session.IsUserCanceled)
                    {
                        // After a successful, uncanceled upload of a full-backup folder, that
                        // folder is saved as the last full backup folder.
                        if (lastFolder.Contains(Constants.GsaLastFullBackupFolderPrefix))
                        {
                            exchangeBackupManager.SaveLastFullBackupFolder(folder);
                        }
                    }
                }
                return result;
            }
            finally
            {
                Session.NetworkManager.LogoutNetworkService();
            }
        }

        /// <summary>
        /// Reads the pending folder from the manager, so it must run before the record is cleared.
        /// Without a local copy, the temp folder is simply deleted. With one, files from the temp
        /// folder are moved into the local copy folder, and the temp folder itself is then deleted.
        /// </summary>
        private void PurgeLocalCopyTempFolder(ExchangeDatabase itemToBackup, ExchangeBackupManager exchangeBackupManager)
        {
            var backupTempFolder = ExchangeBackupManager.GetTempFolderPath(exchangeBackupManager.GetPendingBackupFolder().TrimStart(Path.DirectorySeparatorChar), itemToBackup);

            if (!itemToBackup.KeepLatestBackupLocal)
            {
                DirectorySafe.Delete(backupTempFolder, true);
                return;
            }

            // Copying temp folder to local-copy.

            var copyFolderRoot = ExchangeBackupManager.GetLocalCopyFolderPath(itemToBackup.Name, itemToBackup);
            copyFolderRoot = Session.NetworkManager.GetUncFromMappedPath(copyFolderRoot);
            var backupDateFolderName = Path.GetFileName(backupTempFolder);

            // A full-backup folder replaces the existing local copy, which is deleted before new
            // files arrive.
            if (backupDateFolderName != null && backupDateFolderName.Contains(Constants.GsaLastFullBackupFolderPrefix)
                                             && Directory.Exists(copyFolderRoot))
            {
                DirectorySafe.Delete(copyFolderRoot, true);
            }

            copyFolderRoot = ExchangeBackupManager.GetLocalCopyFolderPath(backupTempFolder);
            copyFolderRoot = Session.NetworkManager.GetUncFromMappedPath(copyFolderRoot);

            if (!Directory.Exists(copyFolderRoot))
            {
                Directory.CreateDirectory(copyFolderRoot);
            }

            var dirInfo = new DirectoryInfo(backupTempFolder);

            if (Directory.Exists(backupTempFolder))
            {
                foreach (var file in dirInfo.GetFiles())
                {
                    File.Move(file.FullName, Path.Combine(copyFolderRoot, file.Name));
                }
            }

            // For an incremental backup, the parent of the dated folder is removed rather than the
            // dated folder alone.
            if (!backupDateFolderName.Contains(Constants.GsaLastFullBackupFolderPrefix) && dirInfo.Parent != null)
            {
                backupTempFolder = dirInfo.Parent.FullName;
            }

            if (Directory.Exists(backupTempFolder))
            {
                DirectorySafe.Delete(backupTempFolder, true);
            }
        }

        /// <summary>
        /// Builds a manager over its own ExchangeManager and repository. A null ExchangeUser falls
        /// back to a fixed name. The prepare events are bridged onto the session bus: the start
        /// event records the file name and marks the file as Preparing, and progress events reuse
        /// that recorded name.
        /// </summary>
        private ExchangeBackupManager CreateBackupManager(IVssBackup vss, ServerDatabase database, bool isFullBackup)
        {
            var login = Session.Account.Login;
            var credentials = new WindowsCredentials(Session.Account.ExchangeUser ?? "user", Session.Account.ExchangePassword);

            var backupManager = new ExchangeBackupManager(Session, database as ExchangeDatabase,
                new ExchangeManager(vss, new ExchangeRepository(login, credentials)), isFullBackup);

            backupManager.OnPrepareBackupStarted += (sender, args) =>
            {
                _prepareBackupFileName = args.FileName;
                Session.Bus.Event<FileStarted>().Raise(args.FileName, args.Size, FileStatus.Preparing);
                Session.Bus.Event<FileStatusChanged>().Raise(args.FileName, FileStatus.Preparing);
            };

            backupManager.OnPreparingBackupProgress += (sender, args) =>
            {
                Session.Bus.Event<PreparingBytesProgress>().Raise(_prepareBackupFileName, args.Progress);
            };

            return backupManager;
        }

        /// <summary>
        /// Raises UploadedFileFailed for the database size, then FileFailed, then DatabaseFailed.
        /// The message is the cancel text after a user cancel, or the recorded error otherwise. An
        /// Error event is added only when not canceled and the recorded error message is non-empty.
        /// </summary>
        private void ProcessFailedDatabases(ServerDatabase itemToBackup)
        {
            var errorMessage = string.Format(@"Could not upload all backupset files for database {0}\{1}.", itemToBackup.ServerUnit.Name, itemToBackup.Name);

            Session.Bus.Event<UploadedFileFailed>().Raise(itemToBackup.Size);

            // Uses the later of the two server dates as the failed item's modification time. When
            // the incremental date is later, that date is used.
            var datesMax = (itemToBackup.FullBackupDateFromServer > itemToBackup.IncrementalBackupDateFromServer) ? itemToBackup.FullBackupDateFromServer : itemToBackup.IncrementalBackupDateFromServer;

            var itemPath = itemToBackup.ServerUnit.Name + Constants.StorePathSeparator + itemToBackup.Name;

            Session.Bus.Event<FileFailed>().Raise(new FileArgs(itemPath, itemToBackup.Size, datesMax, errorMessage));

            Log.Error(@"WARN: FinalizeBackup. Backup failed with Error: {0}. Files: {1}. Files details: {2}.", errorMessage, itemPath, (Exception == null) ? string.Empty : Exception.ToString());

            var exceptionMessage = (Exception != null) ? Exception.Message : string.Empty;

            errorMessage = (Session.IsUserCanceled ? Common.Resources.BackupCancelled : exceptionMessage);

            Session.Bus.Event<DatabaseFailed>().Raise(itemToBackup.Name,
                string.Format(Common.Resources.MSExchangeBackupPerformer_CleanupFailedBackup__0__Database_backup_failed___1_EventMsg,
                    BackupOptionDescription.Get(Session.BackupOption), errorMessage));

            if (!Session.IsUserCanceled && !string.IsNullOrEmpty(exceptionMessage))
            {
                Session.Bus.Event<Error>().Raise(exceptionMessage);
            }
        }

        /// <summary>
        /// Returns the local files in the pending temp folder whose names are not found on the
        /// server, comparing names without case. It also deletes server units. If the temp folder
        /// is missing, every collected unit is deleted and an empty array is returned, which makes
        /// the resume treat the backup as inconsistent.
        /// </summary>
        private string[] GetBackupFilesFromExchangePendingFolder(string folder, ServerDatabase exchangeServerUnit)
        {
            Log.Debug(@"Get backup files from Exchange [pending] folder.");

            List<DataUnit> filesFromServer;
            string[] backupFiles = GetBackupFilesFromServer(folder, exchangeServerUnit, out filesFromServer).ToArray();

            if (Log.IsDebugEnabled)
            {
                Log.Debug(@"Files on server: {0}",
                    string.Join(@", ", backupFiles.Select(e => @"'" + e + @"'")));
            }

            string tempFolder = ExchangeBackupManager.GetTempFolderPath(folder.TrimStart(Path.DirectorySeparatorChar),
                                                                        exchangeServerUnit);

            tempFolder = Session.NetworkManager.GetUncFromMappedPath(tempFolder);
            if (tempFolder.IsUnc() || !PathUtils.IsLocal(tempFolder))
            {
                tempFolder = Session.NetworkManager.GetUncFromMappedPath(tempFolder);
                Session.NetworkManager.OpenConnectionsForNetShareFolders(new[] { tempFolder });
            }

            if (!Directory.Exists(tempFolder))
            {
                Log.Debug(@"Folder not exists: {0}", tempFolder);
                var deleteProcessor = new DeleteProcessor(System.Environment.MachineName, filesFromServer.ToArray(),
                        new ProtectRepository(DB.ProtectSync()));
                deleteProcessor.Delete();
                return new string[0];
            }

            // Files were got from local backup drive.
            string[] parentPathFiles = Directory.GetFiles(tempFolder);

            if (Log.IsDebugEnabled)
            {
                Log.Debug(@"Files in PendingFolder: {0}",
                    string.Join(@", ", parentPathFiles.Select(e => @"'" + e + @"'")));
            }

            var comparer = new FileNameComparer();

            // Except compares only the file names, and it also drops repeated local names. For
            // example, local "x\A.edb" and "x\b.log" with server name "a.EDB" return only
            // "x\b.log".
            string[] foundFilesNewerThanServer =
                parentPathFiles.Except(backupFiles, comparer).Select(e => e).ToArray();

            if (Log.IsDebugEnabled)
            {
                Log.Debug(@"Extra files in PendingFolder: {0}",
                    string.Join(@", ", foundFilesNewerThanServer.Select(e => @"'" + e + @"'")));
            }

            if (filesFromServer != null)
            {
                var filesForDelete = new List<DataUnit>();
                // A unit is queued when its Name occurs inside one of the server file names. A
                // unit matched by several names is queued once for each match.
                foreach (var info in filesFromServer)
                {
                    foreach (var file in backupFiles)
                    {
                        if (file.Contains(info.Name))
                        {
                            filesForDelete.Add(info);
                        }
                    }
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug(@"Files in PendingFolder scheduled for deletion: {0}",
                        string.Join(@", ", filesForDelete.Select(sb => string.Format(@"'{0}'", sb)
                    )));
                }

                var deleteProcessor = new DeleteProcessor(System.Environment.MachineName, filesForDelete.ToArray(),
                        new ProtectRepository(DB.ProtectSync()));
                deleteProcessor.Delete();
            }

            return foundFilesNewerThanServer;
        }

        /// <summary>
        /// Treats two paths as equal when their file name parts match, ignoring case. For example,
        /// "C:\t\A.log" equals "d:\a.LOG". GetHashCode hashes the same case-insensitive name, which
        /// keeps it consistent with Equals for hashed set operations such as Except.
        /// </summary>
        public class FileNameComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                return Path.GetFileName(x).Equals(Path.GetFileName(y), StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(string obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(Path.GetFileName(obj));
            }
        }
    }
}
