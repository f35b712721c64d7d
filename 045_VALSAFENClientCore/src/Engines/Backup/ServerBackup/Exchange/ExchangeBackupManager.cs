/*
 * Runs one VSS-based backup of a single Exchange database and records its state in the manager's
 * repository. GetBackupsetFiles first calls PrepareBackup to add the component, take the snapshot
 * and start the backup. It then builds the cloud folder path, saves it as pending, and copies the
 * snapshot files into a temp upload-queue folder on a worker thread that is polled for
 * cancellation. Finally it builds the backupset entries and signals the writer. After the upload,
 * SetBackupSucceeded and FinalizeVssBackup (also run by Dispose) set the two flags that
 * SaveLastBackupDate needs before it stores any date. Progress is reported through bus events and
 * three C# events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using Alphaleonis.Win32.Vss;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery.Delete;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Tools;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using DorbeVex.Common.Exceptions;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange
{
    /// <summary>
    /// Holds one database, one session and the manager's VSS backup object for a single run. An
    /// instance is used for one backup and is not reusable after FinalizeVssBackup sets the VSS
    /// object to null.
    /// </summary>
    public class ExchangeBackupManager : Logged, IDisposable
    {
        /// <summary>
        /// Four-digit year, month and day, an underscore, then a 12-hour hour, minutes, seconds and
        /// the AM/PM designator, formatted with the invariant culture. Two runs twelve hours apart
        /// differ only in the designator.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-dd_hhmmsstt";
        private const string FullBackupSuffix = "_FULL";
        /// <summary>
        /// Appended to the timestamp folder name, so full and log backups sit in folders ending in
        /// "_FULL" and "_LOGS".
        /// </summary>
        private const string IncrementalBackupSuffix = "_LOGS";
        /// <summary>
        /// Both folder constants end in a backslash, which lets GetLocalCopyFolderPath(string) swap
        /// one for the other by plain text replacement.
        /// </summary>
        public const string KeepLocalFolder = @"ExchangeLocalCopy\";
        public const string UploadQueueFolder = @"ExchangeUploadQueue\";
        private readonly Account _account;
        private readonly ExchangeDatabase _database;

        private readonly ServerManager _manager;
        private readonly IBackupSession _session;
        /// <summary>
        /// Taken from the manager in the constructor and set to null by FinalizeVssBackup.
        /// GetBackupsetFiles and the copy code dereference it, so they must run before
        /// finalization.
        /// </summary>
        private IVssBackup _vss;

        /// <summary>
        /// Set by GetBackupsetFiles after the snapshot is prepared. It stays at the default
        /// DateTime until then.
        /// </summary>
        private DateTime _backupInitialized;
        /// <summary>
        /// Set only by SetBackupSucceeded. SaveLastBackupDate requires it together with the VSS
        /// result.
        /// </summary>
        private bool _backupSucceeded;

        /// <summary>
        /// For a full backup this first holds a "{0}" placeholder for the server name, which is
        /// filled in later in GetBackupsetFiles. It stays null until GetBackupsetFiles runs.
        /// </summary>
        private string _cloudFolderPath;
        /// <summary>
        /// Holds the return value of FinishBackup, captured in FinalizeVssBackup.
        /// </summary>
        private bool _vssBackupCompletedSuccessfully;

        /// <summary>
        /// Cumulative byte count already reported for the file being copied. ProgressRoutine uses
        /// it to turn running totals into deltas.
        /// </summary>
        private long _oldFileProgressValue;
        /// <summary>
        /// The manager is accepted as an ExchangeManager but stored as its ServerManager base. The
        /// shutdown subscription made here is removed only by Dispose(true).
        /// </summary>
        public ExchangeBackupManager(IBackupSession session, ExchangeDatabase database, ExchangeManager manager, bool isFullBackup)
        {
            Guard.AgainstNull(session, "session");
            Guard.AgainstNull(database, "database");
            Guard.AgainstNull(manager, "manager");
            _account = session.Account;
            _database = database;
            IsFullBackup = isFullBackup;
            _session = session;
            _vss = manager.Vss;
            _manager = manager;
            session.OnServiceShutDown += SessionOnOnServiceShutDown;
        }

        public DateTime BackupInitialized
        {
            get { return _backupInitialized; }
        }

        protected IVssBackup VSS
        {
            get { return _vss; }
        }

        /// <summary>
        /// Aborts the VSS backup when the service shuts down. The null-conditional call makes it a
        /// no-op after finalization. Exceptions are logged, not rethrown, so the shutdown event is
        /// not interrupted.
        /// </summary>
        private void SessionOnOnServiceShutDown(object sender, EventArgs eventArgs)
        {
            try
            {
                _vss?.AbortBackup();
            }
            catch (Exception exception)
            {
                Log.Warn(exception, "Error calling vss.AbortBackup()");
            }
        }

        public IVssBackup Vss
        {
            get { return _vss; }
        }


        protected bool BackupSucceeded
        {
            get { return _backupSucceeded; }
        }

        protected ServerManager Manager
        {
            get { return _manager; }
        }

        protected ExchangeDatabase Database
        {
            get { return _database; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Unsubscribes only when disposing is true, but finishes the VSS backup in both cases. A
        /// second call does nothing more, because FinalizeVssBackup skips its work once the VSS
        /// object is null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _session.OnServiceShutDown -= SessionOnOnServiceShutDown;
            }
            FinalizeVssBackup();
        }
      

        #endregion


        public bool IsDbInFaultedState()
        {
            return _manager.IsDatabaseFailed(_database.DatabaseID);
        }

        /// <summary>
        /// Stores a date only when the writer finished without error and the upload was marked
        /// successful. If SetActualBackupDates returns any element for this one database, nothing
        /// is saved. Otherwise the server-side full or incremental date is stored, chosen by
        /// IsFullBackup.
        /// </summary>
        public void SaveLastBackupDate()
        {
            if (_vssBackupCompletedSuccessfully && _backupSucceeded)
            {
                var serverDatabases = new List<ServerDatabase>() { _database };
                var skip = _manager.SetActualBackupDates(serverDatabases).Any();
                if (!skip)
                {
                    if (IsFullBackup)
                    {
                        _manager.Repository.SaveLastFullBackupDate(_database, _database.FullBackupDateFromServer);
                    }
                    else
                    {
                        _manager.Repository.SaveLastIncrementalBackupDate(_database, _database.IncrementalBackupDateFromServer);
                    }
                }
            }
        }

        public bool IsFullBackup { get; set; }
        public bool AnyFileWasUploadedToTempLocation { get; private set; }

        /// <summary>
        /// Count is always 1, whatever the number of files. Size is the sum of the current source
        /// file lengths, not of the copies. For example, two log files of 10 and 20 bytes give
        /// Count 1 and Size 30.
        /// </summary>
        private BackupSummary GetFilesSummary(ServerDatabase servDb, bool isFullBackup)
        {
            var files = isFullBackup ? servDb.GetFiles().ToArray() : servDb.GetLogFiles().ToArray();
            // Applies when the selected list is empty, for example an incremental run with no log
            // files. The main files are then used, filtered to those that exist.
            if (!files.Any())
            {
                files = servDb.GetFiles().Where(File.Exists).ToArray(); // take main original files when log files arn't provided
            }
            var summary = new BackupSummary
            {
                FilesTotal = new CountSize() { Count = 1, Size = files.Sum(x => new FileInfo(x).Length) }
            };
            return summary;
        }

        /// <summary>
        /// Must be called once, before FinalizeVssBackup. It leaves the pending folder saved in the
        /// repository whether or not it succeeds.
        /// </summary>
        public List<ExchangeBackupsetFile> GetBackupsetFiles()
        {
            List<ExchangeBackupsetFile> files;
            var prepared = false;
            try
            {
                PrepareBackup(_database.FileDescriptors);
                _backupInitialized = DateTime.Now;
                var currentDateTimeString = _backupInitialized.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                if (IsFullBackup)
                {
                    // The server name is inserted later by string.Format at the "{0}" placeholder.
                    // The incremental path instead nests under the last full backup folder loaded
                    // from the repository.
                    _cloudFolderPath = "{0}\\" + currentDateTimeString + FullBackupSuffix;
                }
                else
                {
                    _cloudFolderPath = _manager.Repository.LoadLastFullBackupFolder(_database) + "\\" + currentDateTimeString + IncrementalBackupSuffix;                    
                }
                files = new List<ExchangeBackupsetFile>();
                // Strips the server unit name prefix (a case-sensitive StartsWith check), trims
                // leading separators, then prefixes a double backslash. For example, "U\EX\DB"
                // with unit "U" becomes "\EX\DB" and then "\\EX\DB".
                var exchangeServerName = _database.PathWeak();
                var serverUnit = _database.ServerUnit;
                if (serverUnit != null && exchangeServerName.StartsWith(serverUnit.Name))
                {
                    exchangeServerName = exchangeServerName.Substring(serverUnit.Name.Length);
                }
                exchangeServerName = @"\\" + exchangeServerName.TrimStart(Path.DirectorySeparatorChar);

                // _cloudFolderPath = {ExchangeServerName}\{DateTime.Now}_[FULL|LOGS]\fileName
                _cloudFolderPath = string.Format(_cloudFolderPath, exchangeServerName);
                // Saved before any file is copied, so an interrupted run leaves a folder that
                // GetPendingBackupFolder can return and PurgePendingBackupFolder can delete.
                _manager.Repository.SavePendingBackupFolder(_database, _cloudFolderPath);
                var filesToBackup = IsFullBackup ? _database.GetFiles().ToArray() : _database.GetLogFiles().ToArray();
                // The returned list holds only the temp copies of files found in the snapshot.
                // Files missing from the snapshot get no backupset entry.
                var files2 = CopyFilesToTemporaryLocation(filesToBackup);
                foreach (var file in files2)
                {
                    // Only the file name is kept, so every entry lands directly under the cloud
                    // folder, whatever its source directory.
                    var cloudFilePath = Path.Combine(_cloudFolderPath, XPath.GetFileName(file));
                    var exchangeBackupsetFile = new ExchangeBackupsetFile(file, cloudFilePath, _manager.Vss)
                    {
                        BackupOption = BackupOption.IsMSExchange
                    };
                    files.Add(exchangeBackupsetFile);
                }

                // Measured on the temp copies, so it can differ from the total BytesToProcess
                // announced during copying.
                long totalSize = files2.Sum(f => new FileInfo(f).Length);
                _session.Bus.Event<DatabaseUploadStarted>().Raise(_database.Name, totalSize);
                prepared = true;
            }
            finally
            {
                // The writer is told of success only when preparing and copying completed.
                if (prepared)
                {
                    // If any earlier step throws, the writer is not told of success and the
                    // exception propagates to the caller.
                    _vss.SetBackupSucceeded();
                }
            }

            return files;
        }

        public string GetPendingBackupFolder()
        {
            return _manager.Repository.LoadPendingBackupFolder(_database);
        }

        /// <summary>
        /// Records whether the writer closed cleanly, then drops the VSS reference so repeated
        /// calls, including the one from Dispose, do nothing.
        /// </summary>
        public void FinalizeVssBackup()
        {
            Log.Debug("FinalizeVssBackup started, vss != null = {0}", _vss != null);
            if (_vss != null)
            {
                _vssBackupCompletedSuccessfully = _vss.FinishBackup();
                if (!_vssBackupCompletedSuccessfully)
                {
                    Log.Error("Exchange VSS writer closed with error");
                }
                _vss = null;
            }
            Log.Debug("FinalizeVssBackup completed, vss != null = {0}", _vss != null);
        }

        /// <summary>
        /// Clears the pending record. For a full backup it also stores CloudFolderPath as the last
        /// full folder, which later incremental runs load and nest under.
        /// </summary>
        public void SetBackupSucceeded()
        {
            _backupSucceeded = true;
            _manager.Repository.SavePendingBackupFolder(_database, string.Empty);
            if (IsFullBackup)
            {
                _manager.Repository.SaveLastFullBackupFolder(_database, CloudFolderPath);
            }
        }

        public void ClearPendingBackupFolder()
        {
            _manager.Repository.SavePendingBackupFolder(_database, string.Empty);
        }

        /// <summary>
        /// Deletes the folder through DeleteProcessor using this machine's name, then clears the
        /// pending record.
        /// </summary>
        public void PurgePendingBackupFolder(string pendingBackupFolder)
        {
            DeleteProcessor.DeleteFolder(_account, Environment.MachineName, pendingBackupFolder);
            _manager.Repository.SavePendingBackupFolder(_database, string.Empty);
        }

        /// <summary>
        /// Leading separators are trimmed so Path.Combine treats the logical path as relative
        /// instead of rooted. For example, temp "D:\T" and "\\EX\F" give
        /// "D:\T\ExchangeUploadQueue\EX\F". An ArgumentException from an invalid or missing temp
        /// folder is rewrapped with a readable message.
        /// </summary>
        public static string GetTempFolderPath(string logicalPath, ServerDatabase database)
        {
            try
            {
                return Path.Combine(Path.Combine(database.TempBackupFolder, UploadQueueFolder), logicalPath.TrimStart(Path.DirectorySeparatorChar));
            }
            catch (ArgumentException e)
            {
                throw new ArgumentException(Resources.ExchangeBackupManager_GetTempFolderPath_Temp_backup_folder_is_not_provided_or_invalid_, e);
            }
        }

        public static string GetLocalCopyFolderPath(string logicalPath, ServerDatabase database)
        {
            // With an empty or null logical path, the result is just the local-copy root under the
            // temp folder.
            if (!string.IsNullOrEmpty(logicalPath))
            {
                return Path.Combine(Path.Combine(database.TempBackupFolder, KeepLocalFolder), logicalPath.TrimStart(Path.DirectorySeparatorChar));
            }
            return Path.Combine(database.TempBackupFolder, KeepLocalFolder);
        }

        public static string GetLocalCopyFolderPath(string tempPath)
        {
            // Replaces every occurrence of the queue folder text anywhere in the path, not only
            // the first.
            return tempPath.Replace(UploadQueueFolder, KeepLocalFolder);
        }
        public void SavePendingFolder(string path)
        {
            _manager.Repository.SavePendingBackupFolder(_database, path);
        }

        public void SaveLastFullBackupFolder(string path)
        {
            _manager.Repository.SaveLastFullBackupFolder(_database, path);
        }

        /// <summary>
        /// Unlike SaveLastBackupDate, stores the date without checking the VSS result, the success
        /// flag or SetActualBackupDates.
        /// </summary>
        public void SaveActualDatabaseBackupDate(bool isFullBackup)
        {
            if (isFullBackup)
            {
                _manager.Repository.SaveLastFullBackupDate(_database, _database.FullBackupDateFromServer);
            }
            else
            {
                _manager.Repository.SaveLastIncrementalBackupDate(_database, _database.IncrementalBackupDateFromServer);
            }
        }

        public void SetActualDatabaseDates()
        {
            _manager.SetActualBackupDates(new List<ServerDatabase>() { _database });
        }

        /// <summary>
        /// The order matters: resolve the destination, open any network connection, create the
        /// folder, check free space, then copy on a worker thread. Returns the paths of the copies
        /// that were made.
        /// </summary>
        protected virtual List<string> CopyFilesToTemporaryLocation(IReadOnlyCollection<string> files)
        {
            
            var destinationPath = GetTempFolderPath();
            // A mapped drive is turned into its UNC form so the UNC and local checks below see the
            // real location.
            destinationPath = _session.NetworkManager.GetUncFromMappedPath(destinationPath);

            #region open connection

            try
            {
                if (destinationPath.IsUnc() || !PathUtils.IsLocal(destinationPath))
                {
                    _session.NetworkManager.LogonNetworkService();
                    _session.NetworkManager.OpenConnectionsForNetShareFolders(new[] { destinationPath });
                }
            }
            catch (Win32Exception ex)
            {
                // The failure is recorded in the session statistics before rethrowing, so the
                // database shows as failed even if the caller handles the exception.
                _session.Statistics.AddFail(_database.Name,
                                            string.Format(Resources.ExchangeBackupManager_CopyFilesToTemporaryLocation_Database__0__backup_couldn_t_be_performed_due_to___1_,
                                                          _database.Name, ex.Message));
                throw;
            }
            catch (UnauthorizedAccessException ex)
            {
                _session.Statistics.AddFail(_database.Name,
                                            string.Format(Resources.ExchangeBackupManager_CopyFilesToTemporaryLocation_Database__0__backup_couldn_t_be_performed_due_to___1_,
                                                          _database.Name, ex.Message));
                throw;
            }

            #endregion

            try
            {
                if (!Directory.Exists(destinationPath))
                {
                    Directory.CreateDirectory(destinationPath);
                }
            }
            catch (Exception e)
            {
                // Undoes the network logon made above before propagating the error.
                Log.Error(e);
                _session.NetworkManager.LogoutNetworkService();
                throw;
            }
            
            try
            {
                // The check runs only for non-UNC destinations and compares against the whole
                // database size, even for log-only backups. The exception thrown here is not an
                // ArgumentException, so it passes through unwrapped.
                if (!destinationPath.IsUnc() && new DriveInfo(Path.GetPathRoot(destinationPath)).TotalFreeSpace < _database.Size)
                {
                    throw new Exception(string.Format(Resources.TempFolderNotEnoughSpace, _database.InstanceName, _database.Name));
                }
            }
            catch (ArgumentException exception)
            {
                throw new ArgumentException(Resources.TempFolder_NotSetOrInvalid, exception);
            }

            var result = new List<string>();
            Exception resultError = null;
            // Copying runs on a separate thread so the caller can check the termination token
            // every second and abort it. Results come back through the captured list and error
            // variable.
            var thread = new Thread(() =>
                {
                    try
                    {
                        var totalFilesSize = files.Sum(f => new FileInfo(f).Length);
                        _session.Bus.Event<BytesToProcess>().Raise(totalFilesSize);
                        var prepareMessage = string.Format(Resources.MSExchangeBackupPerformer_PrepareBackupStarted_Creating_temporary_backup_file_of__0__database_EventMsg, _database.Name);
                        _session.Bus.Event<Info>().Raise(prepareMessage);

                        foreach (var file in files)
                        {
                            Log.Debug("Start processing file: [{0}]", file);
                            var fileInfo = new FileInfo(file);
                            RaiseOnPrepareBackupStarted(new PrepareBackupEventArgs
                            {
                                FileName = file ?? "", 
                                Size = fileInfo.Length
                            });

                            // The target keeps only the file name, so source files with the same
                            // name in different folders map to the same target path.
                            var frozenFile = Path.Combine(destinationPath, new FileInfo(file).Name);
                            //if this is a real file, and it is not presented in snapshot - skip it
                            if (!_vss.FileExists(file))
                            {
                                _session.Bus.Event<FileProcessed>().Raise(file, fileInfo.Length);
                                continue;
                            }

                            // Reset before each file because ProgressRoutine computes deltas
                            // against this value.
                            _oldFileProgressValue = 0L;
                            CopyFile(file, frozenFile);
                            result.Add(frozenFile);
                            _session.Bus.Event<FileProcessed>().Raise(file, fileInfo.Length);
                        }
                        _session.Bus.Event<Info>().Raise(Resources.ExchangeBackupManager_CopyFilesToTemporaryLocation_Files_prepared_successfully_);
                    }
                    catch (ThreadAbortException)
                    {
                        // The runtime rethrows ThreadAbortException after this block. resultError
                        // stays null, and the caller has already thrown BackupCanceledException.
                        Log.Warn("Copying thread is aborted");
                    }
                    catch (Exception e)
                    {
                        resultError = e;
                    }
                });

            thread.Start();

            // Join waits up to one second per loop, so cancellation is noticed within about a
            // second.
            while (!thread.Join(TimeSpan.FromSeconds(1)))
            {
                if (_session.BackupTerminationToken.IsCancellationRequested)
                {
                    thread.Abort();
                    throw new BackupCanceledException("Backup session is canceled during files copying");
                }
            }

            // An error captured on the worker thread is rethrown here on the calling thread.
            if (resultError != null)
            {
                Log.Error(resultError, "Exchange backup for database {0} failed. Error: {1}", _database.DatabaseID, resultError.Message);
                throw resultError;
            }

            // The summary is built from the database's source files, not from the list of copies
            // returned below.
            var frozenFileSummary = GetFilesSummary(_database, IsFullBackup);
            RaiseOnPrepareCompleted(_database.DatabaseFile, frozenFileSummary.FilesTotal.Count, frozenFileSummary.FilesTotal.Size, frozenFileSummary.FilesTotal.Size);
            return result;
        }
        
        /// <summary>
        /// Reads from the snapshot path, not the live file, with a restartable copy. The userdata
        /// string passed here appears in ProgressRoutine's log lines.
        /// </summary>
        private void CopyFile(string file, string targetFile)
        {
            Log.Debug("Copying file [{0}] to [{1}] started", file, targetFile);
            Alphaleonis.Win32.Filesystem.CopyMoveResult result = File.Copy(
                _vss.GetFileSnapshotPath(file),
                targetFile,
                CopyOptions.Restartable,
                true,
                ProgressRoutine,
                    "[" + file + "] to [" + targetFile + "]"
                );
            // Once true it stays true for the rest of this instance's life.
            AnyFileWasUploadedToTempLocation = AnyFileWasUploadedToTempLocation || result.TotalFiles > 0;
            Log.Debug("Copying file [{0}] to [{1}] completed. FilesCopied: {2}, Bytes: {3}, ErrorMessage: {4}.", file, targetFile, result.TotalFiles, result.TotalBytes, result.ErrorMessage);
        }



        /// <summary>
        /// Runs on the copying worker thread, so OnPreparingBackupProgress handlers run there too.
        /// It reports each chunk as a delta: running totals of 64 and 128 bytes are reported as 64
        /// and then 64. A cancellation request makes the copy stop by returning Cancel.
        /// </summary>
        CopyMoveProgressResult ProgressRoutine(long totalfilesize, long totalbytestransferred, long streamsize, long streambytestransferred, int streamnumber, CopyMoveProgressCallbackReason callbackreason, object userdata)
        {
            Log.Debug("Copying {0}. Totalfilesize: [{1}], totalbytestransferred: [{2}], streamsize: [{3}], streambytestransferred: [{4}]", userdata, totalfilesize, totalbytestransferred, streamsize, streambytestransferred);
            if (_session.BackupTerminationToken.IsCancellationRequested)
            {
                Log.Debug("Copying file {0} is canceling", userdata);
                return CopyMoveProgressResult.Cancel;
            }

            switch (callbackreason)
            {
                case CopyMoveProgressCallbackReason.ChunkFinished:
                    RaiseOnPreparingBackupProgress(streambytestransferred - _oldFileProgressValue);
                    _oldFileProgressValue = streambytestransferred;
                    break;
                case CopyMoveProgressCallbackReason.StreamSwitch:
                    break;
            }
            return CopyMoveProgressResult.Continue;
        }

        public event EventHandler<PrepareExchangeBackupCompletedEventArgs> OnPreparingCompleted;
        public event EventHandler<PrepareBackupEventArgs> OnPrepareBackupStarted;
        public event EventHandler<BackupProgressEventArgs> OnPreparingBackupProgress;

        private void RaiseOnPrepareBackupStarted(PrepareBackupEventArgs prepareBackupEventArgs)
        {
            // Copying the delegate to a local first keeps an unsubscription between the null check
            // and the call from causing a null invocation.
            var handler = OnPrepareBackupStarted;

            if (handler != null)
            {
                handler(this, prepareBackupEventArgs);
            }
        }


        private void RaiseOnPreparingBackupProgress(long progress)
        {
            var handler = OnPreparingBackupProgress;

            if (handler != null)
            {
                handler(this, new BackupProgressEventArgs()
                {
                    Progress = progress
                });
            }
        }

        private void RaiseOnPrepareCompleted(string databaseName, long filesCount, long fileSize, long proccessedSize)
        {
            var handler = OnPreparingCompleted;

            if (handler != null)
            {
                handler(this, new PrepareExchangeBackupCompletedEventArgs()
                {
                    FileName = databaseName, 
                    FilesCount = filesCount, 
                    Size = fileSize, 
                    ProcessedSize = proccessedSize
                });
            }
        }

        /// <summary>
        /// Builds the path from _cloudFolderPath, so it is only meaningful after GetBackupsetFiles
        /// has set that field.
        /// </summary>
        private string GetTempFolderPath()
        {
            try
            {
                return GetTempFolderPath(_cloudFolderPath, _database);
            }
            catch (ArgumentException e)
            {
                throw new ArgumentException(Resources.ExchangeBackupManager_GetTempFolderPath_Temp_backup_folder_is_not_provided_or_invalid_, e);
            }
        }

        /// <summary>
        /// The component must be added before the snapshot, and PreBackup must follow the snapshot.
        /// The backup type passed comes from IsFullBackup.
        /// </summary>
        protected virtual void PrepareBackup(IEnumerable<string> sourceFiles)
        {
            _vss.AddComponent(_database.DatabaseID);
            _vss.CreateSnapshot(sourceFiles);
            _vss.PreBackup(IsFullBackup ? VssBackupType.Full : VssBackupType.Incremental);
        }

        /// <summary>
        /// Null until GetBackupsetFiles runs. SetBackupSucceeded reads it for full backups.
        /// </summary>
        public string CloudFolderPath
        {
            get { return _cloudFolderPath; }
        }
    }
}
