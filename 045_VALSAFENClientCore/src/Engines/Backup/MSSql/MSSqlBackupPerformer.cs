/*
 * Backs up SQL Server databases by working through events on the session bus. GetItemsToBackup
 * loads the online databases and the full known list and creates the VSS instance. For each
 * database, PrepareFolder builds a backup manager that writes temporary backup files,
 * ProcessBackupsetFiles fingerprints and uploads them, and FinalizeItemBackup either marks success
 * or raises failure events. These steps share fields: _allKnownDatabases and _vss must be set by
 * GetItemsToBackup first, _backupManager lives from PrepareFolder until finalization, and the
 * upload and prepared sizes are filled in from bus and manager events. Selected databases that
 * were not in the backed-up list are reported as unavailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.BackupPerforming;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Tools;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines.Backup.MSSql
{
    public class MSSqlBackupPerformer : BackupPerformerBase<ServerDatabase>
    {
        #region declarations

        /// <summary>
        /// Format arguments are the server unit name and the database name; CleanupFailedBackup
        /// attaches the text to a FileFailed event for each file.
        /// </summary>
        private const string CantBackupAllDataMessage = "Couldn't backup all data for '{0}\\{1}' database. Backup will be performed next time uploader run.";
        /// <summary>
        /// Includes offline databases, unlike the list returned by GetItemsToBackup; the offline
        /// check and the summary count rely on that.
        /// </summary>
        private IList<ServerDatabase> _allKnownDatabases;
        /// <summary>
        /// Collects the size of each FileUploaded event; PrepareFolder resets it for each database,
        /// so a cleanup reverses only the uploads of the current database.
        /// </summary>
        private List<long> _uploadedFilesSize  = new List<long>();
        private MsSqlBackupManager _backupManager;
        private IVssBackup _vss;
        /// <summary>
        /// Set when preparation of a file starts, so progress events can name the file.
        /// </summary>
        private string _fileName;
        /// <summary>
        /// Processed size from the last completed preparation, reported with DatabaseUploaded.
        /// </summary>
        private long _preparedFilesSize;

        #endregion

        public MSSqlBackupPerformer(IBackupSession session) : base(session)
        {
            // Stays subscribed for the whole life of the performer; each uploaded file adds its
            // size to _uploadedFilesSize.
            Session.Bus.Event<FileUploaded>().Subscribe(FileUploadedHandler);
        }

        protected override bool NeedsCalculateTotalFilesCountAndSize
        {
            get { return false; }
        }
        private void FileUploadedHandler(FileUploadedArgs file)
        {
            _uploadedFilesSize.Add(file.Size);
        }

        protected override void NothingToBackupAction()
        {
            // Passes an empty list to CheckOfflineDatabases, so every known database selected for
            // backup is reported as unavailable.
            Session.Bus.Event<Warn>().Raise(
                Resources.MSSqlBackupPerformer_RunBackup_There_are_no_databases_set_up_for_backup_or_server_is_unavailable_EventMsg);
            Session.IsReportRequired = true;
            CheckOfflineDatabases(new List<ServerDatabase>());
        }

        protected override IList<ServerDatabase> GetItemsToBackup()
        {
            var repository = new MsSqlRepository(Session.Account.Login);
            // This VSS instance is kept and handed to every backup manager built later, after the
            // MsSqlManager below is disposed.
            _vss = new VssBackup(true, OperationTypeWriterId.MsSqlWiterId);
            IList<ServerDatabase> result;
            using (var databaseManager = new MsSqlManager(_vss, repository))
            {
                // Databases flagged Offline are left out here but stay in _allKnownDatabases,
                // which is how they are later reported as unavailable.
                result = databaseManager.LoadDatabasesForBackup().Where(db => db.Offline == false).ToList();
                _allKnownDatabases = databaseManager.GetKnownDatabases();
            }

            return result;
        }

        protected override List<DataUnit> PrepareFolder(ServerDatabase itemToBackup)
        {
            Log.Debug("Processing MSSQL database: {0}", itemToBackup.Name);
            // An OnlineBackup schedule is kept as it is; any other schedule is replaced by the
            // session's schedule type.
            itemToBackup.ScheduleType = itemToBackup.ScheduleType == ScheduleTypes.OnlineBackup ? ScheduleTypes.OnlineBackup : Session.ScheduleType;

            if (Session.BackupType.HasFlag(BackupType.ChangesSinceBackup))
            {
                if (itemToBackup.ScheduleType == ScheduleTypes.OldBackup)
                {
                    Session.Bus.Event<Warn>().Raise(VALSAFEN.Client.Core.Properties.Resources.OldServerBackupSchedulingFound);
                }
                else
                {
                    // The comparison uses UTC calendar days, so a full backup made earlier on the
                    // same UTC day makes this run return null instead of a differential backup.
                    if (itemToBackup.FullBackupDateKnown.ToUniversalTime().Date == DateTime.UtcNow.Date)
                    {
                        Session.Bus.Event<Info>().Raise(VALSAFEN.Client.Core.Properties.Resources.SkipIncrementalDueToFullBackupToday);
                        return null;
                    }
                }
            }
            
            // Clears the Exception left from an earlier database, so CleanupFailedBackup reports
            // only errors from this database.
            if (_allKnownDatabases.Contains(itemToBackup))
            {
                Exception = null;
            }

            _backupManager = null;
            _uploadedFilesSize = new List<long>();
            try
            {
                if (itemToBackup.ScheduleType == ScheduleTypes.OldBackup)
                {
                    // Under the old scheduling the database decides whether it needs backing up;
                    // any exception is logged, marked for the report and rethrown.
                    if (!itemToBackup.IsBackupRequired(Session.BackupType, null))
                    {
                        return null;
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                Session.IsReportRequired = true;
                throw;
            }

            Session.IsReportRequired = true;
            // An OnlineBackup schedule always forces a full backup; the retry in the catch below
            // relies on this.
            var isFullBackup = itemToBackup.ScheduleType == ScheduleTypes.OnlineBackup ? true : itemToBackup.IsFullBackup(Session.BackupType);
            
            _backupManager = NewBackupManager(_vss, itemToBackup, isFullBackup);

            try
            {
                var message = string.Format(Resources.MSSqlBackupPerformer_RunBackup_Starting__0__backup_of__1___2__database_EventMsg,
                    isFullBackup ? Resources.MSSqlBackupPerformer_RunBackup_a_full : Resources.MSSqlBackupPerformer_RunBackup_an_Differential,
                    itemToBackup.ServerUnit.Name,
                    itemToBackup.Name);

                Session.Bus.Event<DatabaseBackupStarted>().Raise(itemToBackup.Name, itemToBackup.Size);

                Session.Bus.Event<Info>().Raise(message);

                // When the pending-folder purge fails or the user has cancelled, no backup files
                // are produced for this database.
                if (!PurgePendingFolder(_backupManager, itemToBackup.ServerUnit.Name, itemToBackup.Name) || Session.IsUserCanceled)
                {
                    throw new AbortBackupException();
                }

                Session.NetworkManager.OpenConnectionsForNetShareFolders(new[] { itemToBackup.TempBackupFolder });
                var fileList = _backupManager.GetBackupsetFiles();
                if (!isFullBackup)
                {
                    // The last backup time is updated only for differential backups, and only once
                    // the backup set files have been obtained.
                    _backupManager.UpdateLastBackupTime();
                }
                // LogNoFiles only reports an empty list; First then throws
                // InvalidOperationException, which reaches the catch below and is rethrown because
                // it has no inner exception.
                LogNoFiles(fileList, itemToBackup);

                Session.NetworkManager.OpenConnectionsForNetShareFolders(new[] { fileList.First().Path() });

                LogPreparedFiles(fileList);
                // Files that no longer exist on disk are dropped before upload.
                fileList = fileList.Where(ef => ef.Exists()).ToList();

                RetentionPolicyManager.ApplyRetentionPolicy(itemToBackup, Session);
                
                return fileList;
            }
            catch (Exception ex)
            {
                // Matches the SQL Server error raised when no full backup exists to base a
                // differential on; only a differential attempt is retried.
                if (!isFullBackup && ex.InnerException != null && new Regex("Cannot perform a differential backup for database \".*\", because a current database backup does not exist").IsMatch(ex.InnerException.Message))
                {
                    Session.Bus.Event<Error>().Raise(string.Format(Resources.MSSqlBackupPerformer_Cant_Perform_Differential_Backup, itemToBackup.Name));
                    itemToBackup.ScheduleType = ScheduleTypes.OnlineBackup;
                    // The retry goes one level deep: OnlineBackup makes isFullBackup true, so a
                    // second failure cannot match the condition above and is rethrown.
                    return PrepareFolder(itemToBackup); // full instead of incremental
                }
                else
                    throw;
            }
        }

        protected override void OnItemProcessingError(ServerDatabase itemToBackup, Exception ex)
        {
            // The failure is reported as a single file built from the database unit and carrying
            // the exception message.
            var file = FileArgs.FromUnit(itemToBackup, ex.Message);

            Session.Bus.Event<FileFailed>().Raise(file);
            Session.Bus.Event<DatabaseFailed>().Raise(itemToBackup.Name, ex.Message);
            Session.Bus.Event<Error>().Raise(ex.FriendlyMessage());
        }

        protected override bool ProcessBackupsetFiles(ServerDatabase itemToBackup, List<DataUnit> backupsetUnits, ICloud cloud, IBackupSession session = null, IBackupsetFilter filter = null)
        {
            Session.Bus.Event<Info>().Raise(Resources.MSSqlBackupPerformer_RunBackup_Uploading___EventMsg);

            // With an empty list the loop never runs, failedUnitsHasPassedAway stays false, and
            // the method returns false.
            bool protectFailed = false;
            bool failedUnitsHasPassedAway = false;
            bool anyWaitFailed = false;

            foreach (var unit in backupsetUnits.Cast<BackupsetFile>())
            {
                if (Session.IsUserCanceled) return false;

                // These handlers set the captured flag for any matching bus event raised from here
                // on, not just events for this unit, and a new pair is added for each unit.
                Session.Bus.Event<ProtectFileFailed>().Subscribe(f => { protectFailed = true; });
                Session.Bus.Event<FileFailed>().Subscribe(f => { protectFailed = true; });

                try
                {
                    unit.Fingerprint = Session.FingerprintCalculator.Compute(unit);
                    // The upload results of all files processed decide the return value,
                    // together with the protect-failure flag.
                    failedUnitsHasPassedAway = cloud.ProtectAndWaitForPendingUploads(new List<Fingerprint> { unit.Fingerprint });
                    // For example, if three waits return true, false and true,
                    // failedUnitsHasPassedAway ends as true but anyWaitFailed is true, so the
                    // method still returns false.
                    anyWaitFailed |= !failedUnitsHasPassedAway;
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    var messsage = string.Format(Resources.MSSqlBackupPerformer_Upload_Couldn_t_upload_all__0__data__1_EventMsg, Session.BackupType.Description(), ex.FriendlyMessage());
                    Session.Bus.Event<Warn>().Raise(messsage);
                    // The first exception stops the loop and the rest of the files are not
                    // uploaded.
                    return false;
                }
            }

            if (protectFailed)
            {
                string message = "Couldn't upload all " + Session.BackupType.GetEnumDescription() + " data. - Protect failed.";
                Session.Bus.Event<Warn>().Raise(message);
            }
            // Success needs no cancel, no protect or file failure events, and a passing result
            // from every wait.
            var uploaded = !Session.IsUserCanceled && !protectFailed && failedUnitsHasPassedAway && !anyWaitFailed;

            // Is true only when no cancel happened, no failure event was seen and every wait
            // succeeded.
            return uploaded;
        }

        private bool PurgePendingFolder(MsSqlBackupManager backupManager, string serverName, string databaseName)
        {
            Session.Bus.Event<Info>().Raise(string.Format(Resources.MSSqlBackupPerformer_PurgePendingFolder_Running_cloud_cleanup_for__0___1_EventMsg, serverName, databaseName));

            // An empty or null pending folder counts as a successful purge.
            var pendingFolder = backupManager.GetPendingBackupFolder();
            if (string.IsNullOrEmpty(pendingFolder))
            {
                Log.Debug("Pending folder is not set. Nothing to purge.");
                return true;
            }

            Exception exception;
            // Retries as long as communication errors happen while the internet is down, waiting
            // on the termination token between tries; a communication error while the internet is
            // up, or any other exception, ends the loop as a failure.
            while (true)
            {
                try
                {
                    backupManager.PurgePendingBackupFolder(pendingFolder);
                    return true;
                }
                catch (CommunicationException exception2)
                {
                    if (InternetService.IsUp)
                    {
                        exception = exception2;
                        break;
                    }

                    InternetService.Wait(Session.BackupTerminationToken);
                    Log.Debug("Ok. Going to try to purge pending folder again.");
                }
                catch (Exception exception1)
                {
                    exception = exception1;
                    break;
                }
            }

            Log.Error(exception, "Failed to purge pending folder [{0}] from the server.", pendingFolder);
            var message = string.Format(Resources.MSSqlBackupPerformer_PurgePendingFolder_Couldn_t_complete_cleanup_for__0_1_2_EventMsg, serverName, databaseName, exception.Message);
            Session.Bus.Event<Warn>().Raise(message);
            return false;
        }

        protected override void FinalizeItemBackup(bool uploaded, IEnumerable<DataUnit> files, ServerDatabase itemToBackup, long failedDuringCurrentDbBackup)
        {
            FinalizeDatabaseBackup(uploaded, files, itemToBackup, failedDuringCurrentDbBackup);
            // Runs after every database, whatever the outcome, to close network sessions opened
            // for the share folders in PrepareFolder.
            Session.NetworkManager.LogoutNetworkService();
        }

        /// <summary>
        /// Relies on the _backupManager created by PrepareFolder, and sets it to null after marking
        /// the backup complete.
        /// </summary>
        private void FinalizeDatabaseBackup(bool uploaded, IEnumerable<DataUnit> files, ServerDatabase database, long failedDuringCurrentDbBackup)
        {
            // Three cases: not uploaded with files means cleanup; uploaded with no failures means
            // success; anything else, such as uploaded with failed files or not uploaded with null
            // files, only raises an error.
            if (!uploaded && files != null)
            {
                CleanupFailedBackup(database, files);
            }
            else if (uploaded && failedDuringCurrentDbBackup == 0)
            {
                _backupManager.SetBackupSucceeded();
                Session.Bus.Event<DatabaseUploaded>().Raise(database.Name, database.Size, _preparedFilesSize);
                // Retention is applied a second time here, after a successful upload, as well as
                // during preparation.
                RetentionPolicyManager.ApplyRetentionPolicy(database, Session);
            }
            else
            {
                var message = string.Format(Resources.MSSqlBackupPerformer_FinalizeDatabaseBackup_Couldn_t_backup_all_data_for__0__1__EventMsg,
                    database.ServerUnit.Name, database.Name);
                Session.Bus.Event<Error>().Raise(message);
            }

            _backupManager.BackupCompleted();
            _backupManager = null;
        }

        private void CleanupFailedBackup(ServerDatabase database, IEnumerable<DataUnit> files)
        {
            string message = string.Format(CantBackupAllDataMessage, database.ServerUnit.Name, database.Name);

            foreach (var fileSize in _uploadedFilesSize)
            {
                // Raises UploadedFileFailed for each size that was uploaded since this database's
                // preparation, so those bytes are counted as failed.
                Session.Bus.Event<UploadedFileFailed>().Raise(fileSize);
            }

            // Each unit must be an MSSqlBackupsetFile; any other DataUnit makes the cast throw
            // InvalidCastException.
            foreach (var unit in files.Cast<MSSqlBackupsetFile>())
            {
                Session.Bus.Event<FileFailed>().Raise(FileArgs.FromUnit(unit, message));
            }
 
            if (Exception != null)
            {
                Log.Error(Exception);
            }

            string errorDescription = Exception != null ? Exception.Message : string.Empty;

            // After a user cancel no database failure is raised, and the message variable now
            // holds only the error description, which may be empty.
            if (Session.IsUserCanceled == false)
            {
                message = errorDescription;
                Session.Bus.Event<DatabaseFailed>().Raise(database.Name, string.Format(Resources.MSSqlBackupPerformer_CleanupFailedBackup__0__Database_backup_failed___1_EventMsg, BackupOptionDescription.Get(Session.BackupOption), message));
            }
           
            // The Error event is raised only when there is an exception message to show.
            if (Session.IsUserCanceled == false && !string.IsNullOrEmpty(errorDescription))
            {
                Session.Bus.Event<Error>().Raise(errorDescription);
                
            }
        }

        protected override void PostBackupAction(IList<ServerDatabase> itemsToBackup)
        {
            CheckOfflineDatabases(itemsToBackup);
        }

        private void CheckOfflineDatabases(IList<ServerDatabase> databases)
        {
            // Keys are "instance\name" and compared case-insensitively; for example, a known
            // selected SQL1\HR with only sql1\sales processed leaves SQL1\HR flagged as offline.
            var onlineDbIds = new HashSet<string>(databases.Select(d => d.InstanceName + "\\" + d.Name), StringComparer.OrdinalIgnoreCase);
            var selectedForBackupDbIds = new HashSet<string>(
                _allKnownDatabases.Where(d => d.SelectedForBackup).Select(d => d.InstanceName + "\\" + d.Name),
                StringComparer.OrdinalIgnoreCase);

            var offlineDbs = selectedForBackupDbIds.Where(item => !onlineDbIds.Contains(item)).ToArray();

            if (!offlineDbs.Any())
            {
                return;
            }

            var dbsString = string.Join(", ", offlineDbs);
            Session.Bus.Event<Error>().Raise(string.Format(Resources.MSSqlBackupPerformer_CheckOfflineDatabases_Following_databases_are_not_available___0_EventMsg, dbsString));

            foreach (var db in offlineDbs)
            {
                // A start event with size 0 is raised before each failure, so every unavailable
                // database gets a start and a failure pair.
                Session.Bus.Event<DatabaseBackupStarted>().Raise(db, 0);
                Session.Bus.Event<DatabaseFailed>().Raise(db, string.Format(Resources.MSSqlBackupPerformer_CheckOfflineDatabases__0__Database_is_unavailable_EventMsg, BackupOptionDescription.Get(Session.BackupOption)));
            }
        }

        protected override BackupSummary BuildInitialBackupSummary(IList<ServerDatabase> itemsToBackup)
        {
            try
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
                        Count = _allKnownDatabases.Count(db => db.SelectedForBackup),
                        Size = itemsToBackup.Sum(x => x.Size)
                    }
                };
            }
            catch (Exception)
            {
                // Marks the report as required before rethrowing any error from building the
                // summary.
                Session.IsReportRequired = true;
                throw;
            }
        }

        private void LogPreparedFiles(IEnumerable<DataUnit> files)
        {
            foreach (var file in files)
            {
                Log.Info("SQL backup temp file exists at {0}", file.Path());
            }
        }

        private void LogNoFiles(IEnumerable<DataUnit> files, ServerDatabase database)
        {
            if (!files.Any())
            {
                string errorMessage = string.Format(Resources.MSSqlBackupPerformer_LogNoFiles_Error_occured_when_preparing_for_backup_database__0___1_EventMsg, database.ServerUnit.Name, database.Name);
                Session.Bus.Event<Error>().Raise(errorMessage);
                Log.Error("While running [{0}] backup. Backup manager doesn't return any prepared files. For database {1}\\{2}", Session.BackupType, database.ServerUnit.Name, database.Name);
            }
        }

        private MsSqlBackupManager NewBackupManager(IVssBackup vss, ServerDatabase database, bool isFullBackup)
        {
            // Rejects any other ServerDatabase subtype, because the manager needs an
            // MsSqlDatabase.
            if (!(database is MsSqlDatabase))
            {
                throw new ArgumentException("database argument is " + database.GetType().Name + ". MsSqlDatabase type for database is expected.");
            }

            var repository = new MsSqlRepository(Session.Account.Login);

            // Each database gets a new repository and MsSqlManager, but they all share the VSS
            // instance created in GetItemsToBackup.
            var backupManager = new MsSqlBackupManager(Session, Session.Account, (MsSqlDatabase)database, repository, new MsSqlManager(vss, repository), isFullBackup);

            backupManager.OnPrepareBackupStarted += PrepareBackupStarted;
            backupManager.OnPreparingBackupProgress += PreparingBackupProgress;
            backupManager.OnPreparingCompleted += PrepareBackupCompleted;
            return backupManager;
        }

        private void PreparingBackupProgress(object sender, BackupProgressEventArgs e)
        {
            // The progress arguments used here carry no file name, so the name saved by
            // PrepareBackupStarted is used.
            Session.Bus.Event<PreparingBytesProgress>().Raise(_fileName, e.Progress);
        }

        private void PrepareBackupStarted(object sender, PrepareBackupEventArgs e)
        {
            _fileName = e.FileName;
            Session.Bus.Event<FileStarted>().Raise(e.FileName, e.Size, FileStatus.Preparing);
            Session.Bus.Event<FileStatusChanged>().Raise(e.FileName, FileStatus.Preparing);

            var message = string.Format(Resources.MSSqlBackupPerformer_PrepareBackupStarted_Creating_temporary_backup_file_of__0__database_EventMsg, e.FileName);
            Session.Bus.Event<Info>().Raise(message);
        }

        private void PrepareBackupCompleted(object sender, PrepareBackupCompletedEventArgs e)
        {
            // Kept until FinalizeDatabaseBackup reports it with DatabaseUploaded on success.
            _preparedFilesSize = e.ProcessedSize;
            Session.Bus.Event<FileStatusChanged>().Raise(e.FileName, FileStatus.Prepared);
            Session.Bus.Event<Info>().Raise(Resources.MSSqlBackupPerformer_PrepareBackupCompleted_File_prepared_successfully_EventMsg);
        }
    }
}
