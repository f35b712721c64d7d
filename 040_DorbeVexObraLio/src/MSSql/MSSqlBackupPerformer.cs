/*
 * Backs up Microsoft SQL Server databases by plugging per-database steps into BackupPerformerBase.
 * GetItemsToBackup loads the online databases and the known-database list through a VSS-backed
 * MsSqlManager. PrepareFolder chooses a full or differential backup, creates a per-database
 * MsSqlBackupManager, cleans any pending cloud folder and returns the generated backupset files.
 * ProcessBackupsetFiles fingerprints and uploads those files, and FinalizeItemBackup reports the
 * outcome and releases the manager. The fields vssBackup, knownDb, backupManager,
 * uploadedFilesSize and lastBackupSize carry state between these calls, so GetItemsToBackup must
 * run before the methods that read knownDb or vssBackup, and PrepareFolder must run before
 * FinalizeBackup.
 */
namespace DorbeVex.ObraLio.MSSql
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using VALSAFEN.Client.Core.AppServices;
    using VALSAFEN.Client.Core.Domain;
    using DorbeVex.Client.Library;
    using DorbeVex.Client.Library.Core.Backup;
    using DorbeVex.Client.Library.Core.ServerBackup.Core;
    using DorbeVex.Client.Library.Core.ServerBackup.SQL;
    using DorbeVex.Client.Library.Core.ShadowCopy;
    using DorbeVex.Client.Library.Events;
    using DorbeVex.Client.Library.Events.FileFolder;
    using DorbeVex.Client.Library.Events.Notifications;
    using DorbeVex.Client.Library.Repositories;
    using DorbeVex.Common;
    using DorbeVex.Common.Events;
    using DorbeVex.Common.Exceptions;
    using DorbeVex.Common.Localization;
    using DorbeVex.ObraLio.BackupPerforming;
    using DorbeVex.ObraLio.Classes;
    using DorbeVex.ObraLio.Contracts;

    public class MSSqlBackupPerformer : BackupPerformerBase<ServerDatabase>
    {
        #region Fields

        /// <summary>
        /// Every database the manager knows about, filled by GetItemsToBackup. PrepareFolder,
        /// PurgePendingFolders and BuildInitialBackupSummary read it, and it still holds selected
        /// databases that were dropped as offline.
        /// </summary>
        private IList<ServerDatabase> knownDb;

        /// <summary>
        /// Manager for the database currently being processed. PrepareFolder creates it, and
        /// FinalizeBackup calls SetBackupSucceeded and BackupCompleted on it before clearing it.
        /// </summary>
        private MsSqlBackupManager backupManager;

        /// <summary>
        /// Set by PrepareBackupStarted so that later progress callbacks, whose arguments carry no
        /// name, can tag their events with the database file.
        /// </summary>
        private string currentDbName;

        /// <summary>
        /// Processed size from the most recent PrepareBackupCompleted callback, reported as the
        /// backup size in DatabaseUploaded.
        /// </summary>
        private long lastBackupSize;

        /// <summary>
        /// Sizes of the FileUploaded events raised since the last PrepareFolder reset.
        /// RaiseCurrentDbBackupFailedEvent replays them as UploadedFileFailed when the database
        /// fails.
        /// </summary>
        private readonly List<long> uploadedFilesSize = new List<long>();

        /// <summary>
        /// Created once in GetItemsToBackup and shared by the MsSqlManager of every per-database
        /// backup manager.
        /// </summary>
        private IVssBackup vssBackup;

        #endregion

        public MSSqlBackupPerformer(IBackupSession session)
            : base(session)
        {
            // The subscription stays active for the lifetime of the performer. PrepareFolder
            // clears the list for each database, so the list holds only the uploads since the
            // current preparation began.
            this.Session.Bus.Event<FileUploaded>().Subscribe((e) => this.uploadedFilesSize.Add(e.Size));
        }

        #region Overrides of BackupPerformerBase<ServerDatabase>

        /// <summary>
        /// Totals are not precomputed because BuildInitialBackupSummary derives them from knownDb
        /// and the item sizes.
        /// </summary>
        protected override bool NeedsCalculateTotalFilesCountAndSize => false;

        protected override void NothingToBackupAction()
        {
            this.Session.Bus.Event<Warn>().Raise(Resources.MSSqlBackupPerformer_RunBackup_There_are_no_databases_set_up_for_backup_or_server_is_unavailable_EventMsg);
            this.Session.IsReportRequired = true;

            // Passing an empty set means no database counts as present, so every selected known
            // database is reported as unavailable.
            this.PurgePendingFolders(new List<ServerDatabase>());
        }

        protected override IList<ServerDatabase> GetItemsToBackup()
        {
            IList<ServerDatabase> machine;
            // Repository is keyed by the account login; CreateMsSqlBackupManager builds its own
            // with the same key.
            var repository = new MsSqlRepository(this.Session.Account.Login);
            this.vssBackup = new VssBackup(true, OperationTypeWriterId.MsSqlWiterId);
            using (var manager = new MsSqlManager(this.vssBackup, repository))
            {
                // Offline databases are excluded here. Because they stay in knownDb,
                // PurgePendingFolders reports them as unavailable if they are selected.
                machine = manager.LoadDatabasesForBackup().Where(e => !e.Offline).ToList();
                this.knownDb = manager.GetKnownDatabases();
            }

            return machine;
        }

        protected override List<DataUnit> PrepareFolder(ServerDatabase itemToBackup)
        {
            this.Log.Debug("PrepareFolder ... Item: {0}.", itemToBackup.Name);

            // LayZ scheduling is kept; any other schedule type is replaced by the session's, so
            // Classic or another type follows the session.
            itemToBackup.ScheduleType = itemToBackup.ScheduleType == ScheduleTypes.LayZ
                                        ? ScheduleTypes.LayZ
                                        : this.Session.ScheduleType;

            // Checks the Incremental bit, so a combined flag value also takes this path.
            if ((this.Session.BackupType & BackupTypes.Incremental) == BackupTypes.Incremental)
            {
                if (itemToBackup.ScheduleType == ScheduleTypes.Classic)
                {
                    this.Session.Bus.Event<Warn>().Raise(Resources.OldServerBackupSchedulingFound);
                }
                else if (itemToBackup.FullBackupDateKnown.ToUniversalTime().Date == DateTime.UtcNow.Date)
                {
                    // A full backup already recorded today (compared as UTC dates) makes a
                    // differential pointless, so null is returned before any manager is created.
                    this.Session.Bus.Event<Info>().Raise(Resources.SkipIncrementalDueToFullBackupToday);
                    return null;
                }
            }

            if (this.knownDb.Contains(itemToBackup)) // do not erase exception info if that was just added
            {
                this.Exception = null;
            }

            // Clears the per-database state so that an early return leaves no manager or upload
            // sizes from the previous database.
            this.backupManager = null;
            this.uploadedFilesSize.Clear();

            try
            {
                // we don't have scheduling data
                if (itemToBackup.ScheduleType == ScheduleTypes.Classic
                    && itemToBackup.IsBackupRequired(this.Session.BackupType) == false)
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                this.Log.Error(ex);
                this.Session.IsReportRequired = true;
                throw;
            }

            // Past this point a backup is attempted, so the session report is needed whatever the
            // outcome.
            this.Session.IsReportRequired = true;

            // LayZ always produces a full backup; otherwise IsFullBackup decides from the session
            // backup type.
            var isFullBackup =
                itemToBackup.ScheduleType == ScheduleTypes.LayZ
                || itemToBackup.IsFullBackup(this.Session.BackupType);

            this.backupManager = this.CreateMsSqlBackupManager(
                this.vssBackup,
                itemToBackup,
                isFullBackup);

            try
            {
                var message = string.Format(
                    Resources.MSSqlBackupPerformer_RunBackup_Starting__0__backup_of__1___2__database_EventMsg,
                    isFullBackup ? Resources.MSSqlBackupPerformer_RunBackup_a_full : Resources.MSSqlBackupPerformer_RunBackup_an_Differential,
                    itemToBackup.ServerUnit.Name,
                    itemToBackup.Name);

                this.Session.Bus.Event<DatabaseBackupStarted>().Raise(itemToBackup.Name, itemToBackup.Size);
                this.Session.Bus.Event<Info>().Raise(message);

                // Leftovers from an earlier run must be purged first. A failed purge or a user
                // cancel aborts this database through AbortBackupException.
                if (this.PurgePendingBackupFolder(
                        this.backupManager,
                        itemToBackup.ServerUnit.Name,
                        itemToBackup.Name) == false
                    || this.Session.IsUserCanceled)
                {
                    throw new AbortBackupException();
                }

                // The temporary backup folder may sit on a network share, so a connection is
                // opened before the manager writes files there.
                this.Session.NetworkManager.OpenConnectionsForNetShareFolders(itemToBackup.TempBackupFolder.ToEnumerable());

                var files = this.backupManager.GetBackupsetFiles();

                if (isFullBackup == false)
                {
                    // Only differential runs update the last backup time here. Full runs record
                    // success later through SetBackupSucceeded in FinalizeBackup.
                    this.backupManager.UpdateLastBackupTime();
                }

                // An empty file list is reported here as an error event. files.First() on the next
                // line then throws, and the catch block rethrows that exception.
                this.LogBackupsetFiles(files, itemToBackup);
                this.Session.NetworkManager.OpenConnectionsForNetShareFolders(files.First().Path().ToEnumerable());
                this.LogFilesToBackup(files);

                // Files are logged before this filter, so the log lists every generated path even
                // if some no longer exist on disk.
                files = files.Where(e => e.Exists()).ToList();

                RetentionPolicyManager.ApplyRetentionPolicy(itemToBackup, this.Session);

                return files;
            }
            catch (Exception ex)
            {
                // SQL Server refuses a differential backup when no usable full base exists.
                // Matching that message switches the database to LayZ, which forces isFullBackup
                // to true, so the retry cannot enter this branch again and recurses at most once.
                if (isFullBackup == false
                    && ex.InnerException != null
                    && new Regex(@"differential\s+database\s+backup\s+cannot\s+be\s+performed\s+because\s+a")
                        .IsMatch(ex.InnerException.Message))
                {
                    this.Session.Bus.Event<Error>().Raise(string.Format(Resources.MSSqlBackupPerformer_Cant_Perform_Differential_Backup, itemToBackup.Name));
                    itemToBackup.ScheduleType = ScheduleTypes.LayZ;
                    return this.PrepareFolder(itemToBackup);
                }

                throw;
            }
        }

        protected override void OnItemProcessingError(ServerDatabase itemToBackup, Exception ex)
        {
            // The failure is reported against the database file path when one is known, and
            // against the database name otherwise.
            var args = new FileArgs(
                !string.IsNullOrEmpty(itemToBackup.DatabaseFile) ?
                    itemToBackup.DatabaseFile : itemToBackup.Name,
                        itemToBackup.Size,
                        itemToBackup.ModificationTime,
                        ex.Message);

            this.Session.Bus.Event<FileFailed>().Raise(args);
            this.Session.Bus.Event<DatabaseFailed>().Raise(itemToBackup.Name, ex.Message);
            this.Session.Bus.Event<Error>().Raise(ex.FriendlyMessage());
        }

        /// <summary>
        /// Files are handled one at a time, and each file's upload is awaited before the next
        /// starts. Failure events raised during the loop, a cancel, or any exception all make the
        /// result false.
        /// </summary>
        protected override bool ProcessBackupsetFiles(ServerDatabase itemToBackup, List<DataUnit> backupsetUnits, ICloud cloud, IBackupSession session = null, IBackupsetFilter filter = null)
        {
            this.Session.Bus.Event<Info>().Raise(Resources.MSSqlBackupPerformer_RunBackup_Uploading___EventMsg);

            var skippedDueToFailure = false;
            // Starts true only for a non-empty set, so an empty set can never report success.
            var uploaded = backupsetUnits.Count > 0;

            foreach (var file in backupsetUnits.Cast<BackupsetFile>())
            {
                // A cancel is checked before each file and stops the loop at once, leaving later
                // files unprocessed.
                if (this.Session.IsUserCanceled)
                {
                    return false;
                }

                // Any ProtectFileFailed or FileFailed event on the bus while the loop runs marks
                // the set as failed, even when the upload call itself returned true.
                void ProtectFileFailedEventHandler(FileArgs e)
                {
                    skippedDueToFailure = true;
                }

                void FileFailedEventHandler(FileArgs e)
                {
                    skippedDueToFailure = true;
                }

                this.Session.Bus.Event<ProtectFileFailed>().Subscribe(ProtectFileFailedEventHandler);
                this.Session.Bus.Event<FileFailed>().Subscribe(FileFailedEventHandler);

                try
                {
                    file.Fingerprint = this.Session.FingerprintCalculator.Compute(file);
                    // uploaded stays true only while every file processed succeeds. An empty set leaves it
                    // false.
                    uploaded = cloud.ProtectAndWaitForPendingUploads(new List<Fingerprint> { file.Fingerprint }) && uploaded;
                }
                catch (Exception ex)
                {
                    // The first exception abandons the remaining files. It is turned into a
                    // warning, and false is returned so that finalization treats the database as
                    // not uploaded.
                    this.Log.Error(ex);
                    var message = string.Format(
                        // if backup is incremental, it's in fact differential
                        Resources.MSSqlBackupPerformer_Upload_Couldn_t_upload_all__0__data__1_EventMsg,
                        this.Session.BackupType.Description(),
                        ex.FriendlyMessage());
                    this.Session.Bus.Event<Warn>().Raise(message);
                    return false;
                }
            }

            // Failures signalled through events do not stop the loop, so they are summarised once
            // here after every file has been tried.
            if (skippedDueToFailure)
            {
                var errorMessage = "Skipped files due to recent failure. See previous errors for details.\r\nTherefore "
                            + this.Session.BackupType.GetEnumDescription()
                            + " backup could not be completed.";

                this.Session.Bus.Event<Warn>().Raise(errorMessage);
            }

            // Success needs no cancel, no failure events and a true result from every upload.
            return !this.Session.IsUserCanceled 
                   && !skippedDueToFailure 
                   && uploaded;
        }

        /// <summary>
        /// Returns true when there is no pending folder or the purge succeeds. A
        /// CommunicationException while the internet is down waits and retries without limit. Any
        /// other error, or a communication error while the internet is up, raises a warning and
        /// returns false, which makes PrepareFolder abort.
        /// </summary>
        private bool PurgePendingBackupFolder(MsSqlBackupManager itemBackupManager, string serverUnitName, string dbName)
        {
            this.Session.Bus.Event<Info>().Raise(string.Format(
                    Resources.MSSqlBackupPerformer_PurgePendingFolder_Running_cloud_cleanup_for__0___1_EventMsg,
                    serverUnitName,
                    dbName));

            var backupFolder = itemBackupManager.GetPendingBackupFolder();

            if (string.IsNullOrEmpty(backupFolder))
            {
                this.Log.Debug("PurgePendingBackupFolder: No pending backups to cleanup");
                return true;
            }

            while (true)
            {
                try
                {
                    itemBackupManager.PurgePendingBackupFolder(backupFolder);
                    return true;
                }
                catch (System.ServiceModel.CommunicationException ex) // Communication exception and no internet
                {
                    // With the internet reachable, a communication error is treated as a real
                    // failure rather than a transient outage.
                    if (InternetService.IsUp)
                    {
                        this.Log.Error(ex, "PurgePendingFolder: Operation failed for pending folder: {0}.", backupFolder);
                        var message = string.Format(
                            Resources.MSSqlBackupPerformer_PurgePendingFolder_Couldn_t_complete_cleanup_for__0_1_2_EventMsg,
                            serverUnitName,
                            dbName,
                            ex.Message);

                        this.Session.Bus.Event<Warn>().Raise(message);
                        break;
                    }

                    // Blocks until connectivity returns or the backup termination token fires,
                    // after which the loop retries the purge.
                    InternetService.Wait(this.Session.BackupTerminationToken);
                    this.Log.Debug("PurgePendingFolder: Internet is unavailable");
                }
                catch (Exception ex)
                {
                    this.Log.Error(ex, "PurgePendingFolder: Operation failed for pending folder: {0}.", backupFolder);
                    var message = string.Format(
                        Resources.MSSqlBackupPerformer_PurgePendingFolder_Couldn_t_complete_cleanup_for__0_1_2_EventMsg,
                        serverUnitName,
                        dbName,
                        ex.Message);

                    this.Session.Bus.Event<Warn>().Raise(message);
                    break;
                }
            }

            return false;
        }

        protected override void FinalizeItemBackup(
            bool uploaded,
            IEnumerable<DataUnit> files,
            ServerDatabase itemToBackup,
            long failedDuringCurrentDbBackup)
        {
            // The network service logout happens after every database, whichever finalization
            // branch ran.
            this.FinalizeBackup(uploaded, files, itemToBackup, failedDuringCurrentDbBackup);
            this.Session.NetworkManager.LogoutNetworkService();
        }

        private void FinalizeBackup(bool uploaded, IEnumerable<DataUnit> files, ServerDatabase dbItem, long failedDuringCurrentDbBackup)
        {
            // Three outcomes are possible. If the upload failed and files exist, per-file and
            // database failure events are raised. If the upload succeeded with zero failures, the
            // backup is marked successful. Any other case gets a generic error; for example,
            // uploaded false with files null falls through to that error.
            if (uploaded == false && files != null)
            {
                this.RaiseCurrentDbBackupFailedEvent(dbItem, files);
            }
            else if (uploaded && failedDuringCurrentDbBackup == 0)
            {
                // Success is recorded on the manager before retention runs, so the retention
                // policy sees this backup as completed.
                this.backupManager.SetBackupSucceeded();
                this.Session.Bus.Event<DatabaseUploaded>().Raise(dbItem.Name, dbItem.Size, this.lastBackupSize);
                RetentionPolicyManager.ApplyRetentionPolicy(dbItem, this.Session);
            }
            else
            {
                var message = string.Format(
                    Resources.MSSqlBackupPerformer_FinalizeDatabaseBackup_Couldn_t_backup_all_data_for__0__1__EventMsg,
                    dbItem.ServerUnit.Name,
                    dbItem.Name);

                this.Session.Bus.Event<Error>().Raise(message);
            }

            // BackupCompleted runs in every branch, and the field is then cleared so the next
            // database starts with no manager.
            this.backupManager.BackupCompleted();
            this.backupManager = null;
        }

        /// <summary>
        /// Reverses the accounting for a failed database. Each upload size recorded since
        /// preparation becomes an UploadedFileFailed event, each backupset file becomes a
        /// FileFailed event, and a DatabaseFailed event follows unless the user cancelled.
        /// </summary>
        private void RaiseCurrentDbBackupFailedEvent(ServerDatabase itemToBackup, IEnumerable<DataUnit> files)
        {
            var logMsg = string.Format(
                "Cleanup failed backup for {0}. {1}. Database backup failed",
                itemToBackup.ServerUnit.Name,
                itemToBackup.Name);

            foreach (var size in this.uploadedFilesSize)
            {
                this.Session.Bus.Event<UploadedFileFailed>().Raise(size);
            }

            // The cast requires every unit to be an MSSqlBackupsetFile; any other type throws
            // InvalidCastException.
            foreach (var unit in files.Cast<MSSqlBackupsetFile>())
            {
                this.Session.Bus.Event<FileFailed>().Raise(new FileArgs(
                    unit.Path(),
                    unit.Size,
                    unit.ModificationTime,
                    logMsg));
            }

            if (this.Exception != null)
            {
                this.Log.Error(this.Exception);
            }

            // Empty when no exception was captured, which also suppresses the Error event below.
            var exceptionMessage = this.Exception != null ? this.Exception.Message : string.Empty;

            if (this.Session.IsUserCanceled == false)
            {
                // logMsg is overwritten, so DatabaseFailed carries the exception text rather than
                // the cleanup text used for the FileFailed events.
                logMsg = exceptionMessage;

                this.Session.Bus.Event<DatabaseFailed>().Raise(
                    itemToBackup.Name,
                    string.Format(
                        Resources.MSSqlBackupPerformer_CleanupFailedBackup__0__Database_backup_failed___1_EventMsg,
                        BackupOptionDescription.Get(this.Session.BackupOption),
                        logMsg));
            }

            if (this.Session.IsUserCanceled == false && string.IsNullOrEmpty(exceptionMessage) == false)
            {
                this.Session.Bus.Event<Error>().Raise(exceptionMessage);
            }
        }

        protected override void PostBackupAction(IList<ServerDatabase> itemsToBackup)
        {
            this.PurgePendingFolders(itemsToBackup);
        }

        /// <summary>
        /// Databases that are selected in knownDb but missing from the processed set are reported
        /// as unavailable. Matching is by "instance\name", ignoring case. For example, with
        /// selected "SQLEXPRESS\Sales" and "SQLEXPRESS\Hr" and processed "sqlexpress\sales", only
        /// "SQLEXPRESS\Hr" is reported.
        /// </summary>
        private void PurgePendingFolders(IList<ServerDatabase> itemsToBackup)
        {
            // check for offline databases
            var setNames = new HashSet<string>(itemsToBackup.Select(GetId), StringComparer.OrdinalIgnoreCase);
            var indeterminateDbs = new HashSet<string>(
                this.knownDb
                    .Where(db => db.SelectedForBackup)
                    .Select(GetId),
                StringComparer.OrdinalIgnoreCase);

            var offlineDbs = indeterminateDbs.Where(id => !setNames.Contains(id)).ToArray();

            if (!offlineDbs.Any())
            {
                return;
            }

            var offlineDbNames = string.Join(", ", offlineDbs);
            this.Session.Bus.Event<Error>().Raise(string.Format(
                Resources.MSSqlBackupPerformer_CheckOfflineDatabases_Following_databases_are_not_available___0_EventMsg,
                offlineDbNames));

            foreach (var offlineDbName in offlineDbs)
            {
                // A zero-size start event comes before each failure, so every unavailable database
                // shows as a started-then-failed entry.
                this.Session.Bus.Event<DatabaseBackupStarted>().Raise(offlineDbName, 0L);
                this.Session.Bus.Event<DatabaseFailed>().Raise(
                    offlineDbName,
                    string.Format(
                        Resources.MSSqlBackupPerformer_CheckOfflineDatabases__0__Database_is_unavailable_EventMsg,
                        BackupOptionDescription.Get(this.Session.BackupOption)));
            }

            // local methods
            string GetId(ServerDatabase db)
            {
                return db.InstanceName + @"\" + db.Name;
            }
        }

        protected override BackupSummary BuildInitialBackupSummary(IList<ServerDatabase> itemsToBackup)
        {
            try
            {
                // The count covers every selected known database, offline ones included, while the
                // size sums only the online items being backed up.
                var summary = new BackupSummary
                {
                    AccountName = this.Session.Account.Login,
                    BackupType = this.Session.BackupType,
                    BackupTypeDescription = BackupOptionDescription.Get(this.Session.BackupOption),
                    StartTime = this.Session.StartTime,
                    EndTime = this.Session.EndTime,
                    FilesTotal = new CountSize
                    {
                        Count = this.knownDb.Count(e => e.SelectedForBackup),
                        Size = itemsToBackup.Sum(e => e.Size)
                    }
                };

                return summary;
            }
            catch (Exception)
            {
                // A failure while building the summary still requests a report before the
                // exception propagates.
                this.Session.IsReportRequired = true;
                throw;
            }
        }

        private void LogFilesToBackup(IEnumerable<DataUnit> files)
        {
            foreach (var e in files)
            {
                this.Log.Info("FilesToBackup={0}.", e.Path());
            }
        }

        private void LogBackupsetFiles(IEnumerable<DataUnit> files, ServerDatabase dbItem)
        {
            // Materialises the sequence once so that checking it does not enumerate the source
            // twice.
            var dataUnits = files as IList<DataUnit> ?? files.ToList();
            if (dataUnits.Any() == false)
            {
                var message = string.Format(
                    Resources.MSSqlBackupPerformer_LogNoFiles_Error_occured_when_preparing_for_backup_database__0___1_EventMsg,
                    dbItem.ServerUnit.Name,
                    dbItem.Name);
                this.Session.Bus.Event<Error>().Raise(message);
                this.Log.Error(
                    "LogBackupsetFiles: No backupset files for database backup. Backup type: {0}, ws: {1}, db: {2}.",
                    this.Session.BackupType,
                    dbItem.ServerUnit.Name,
                    dbItem.Name);
            }
        }

        /// <summary>
        /// Only MsSqlDatabase instances are accepted, and anything else throws ArgumentException.
        /// Each call builds a fresh repository and MsSqlManager but reuses the shared VSS backup.
        /// </summary>
        private MsSqlBackupManager CreateMsSqlBackupManager(
            IVssBackup vssBackup,
            ServerDatabase serverDatabase,
            bool isFullBackup)
        {
            if (serverDatabase is MsSqlDatabase == false)
            {
                throw new ArgumentException("Server database is unknown type " + serverDatabase.GetType().Name + ". Expected MsSqlDatabase.");
            }

            var repository = new MsSqlRepository(this.Session.Account.Login);
            var backupManager = new MsSqlBackupManager(
                this.Session,
                this.Session.Account,
                (MsSqlDatabase)serverDatabase,
                repository,
                new MsSqlManager(vssBackup, repository),
                isFullBackup);

            // These callbacks write currentDbName and lastBackupSize, which the progress events
            // and FinalizeBackup later read.
            backupManager.OnPrepareBackupStarted += this.PrepareBackupStarted;
            backupManager.OnPreparingBackupProgress += this.PreparingBackupProgress;
            backupManager.OnPreparingCompleted += this.PrepareBackupCompleted;

            return backupManager;
        }

        private void PreparingBackupProgress(object sender, BackupProgressEventArgs e)
        {
            this.Session.Bus.Event<PreparingBytesProgress>().Raise(this.currentDbName, e.Progress);
        }

        private void PrepareBackupStarted(object sender, PrepareBackupEventArgs e)
        {
            // Stored for PreparingBackupProgress, whose event arguments carry only the progress
            // value.
            this.currentDbName = e.FileName;
            this.Session.Bus.Event<FileStarted>().Raise(e.FileName, e.Size, FileStatus.Processing);
            this.Session.Bus.Event<FileStatusChanged>().Raise(e.FileName, FileStatus.Processing);
            var message = string.Format(Resources.MSSqlBackupPerformer_PrepareBackupStarted_Creating_temporary_backup_file_of__0__database_EventMsg, e.FileName);
            this.Session.Bus.Event<Info>().Raise(message);
        }

        private void PrepareBackupCompleted(object sender, PrepareBackupCompletedEventArgs e)
        {
            // This value becomes the backup size passed to DatabaseUploaded when FinalizeBackup
            // succeeds.
            this.lastBackupSize = e.ProcessedSize;
            this.Session.Bus.Event<FileStatusChanged>().Raise(e.FileName, FileStatus.ProcessSucceeded);
            this.Session.Bus.Event<Info>().Raise(Resources.MSSqlBackupPerformer_PrepareBackupCompleted_File_prepared_successfully_EventMsg);
        }

        #endregion
    }
}
