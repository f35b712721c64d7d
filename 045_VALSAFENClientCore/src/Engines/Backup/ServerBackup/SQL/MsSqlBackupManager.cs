/*
 * Runs a native SQL Server backup of one database into a local temporary .bak file, then hands
 * that file to the upload pipeline as a single data unit addressed to a cloud folder.
 * GetBackupsetFiles drives the work: PrepareBackup writes the file and raises the preparing
 * events, then a cloud folder is built and recorded as pending in the repository. Instance state
 * carries across calls, so the order matters: GetBackupsetFiles sets _destinationPath and
 * _cloudFolder, SetBackupSucceeded then reads _cloudFolder and sets _backupSucceeded, and
 * BackupCompleted reads both _destinationPath and _backupSucceeded. PurgePendingBackupFolder and
 * GetPendingBackupFolder let a caller find and delete a folder left by an interrupted run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Alphaleonis.Win32.Filesystem;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery.Delete;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL
{
    /// <summary>
    /// Class managing MS SQL database backup.
    /// </summary>
    public class MsSqlBackupManager : Logged
    {
        /// <summary>
        /// hh is a 12-hour clock, and tt appends the AM/PM designator so morning and afternoon runs
        /// get different names; the invariant culture keeps the text the same on every machine.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-dd_hhmmsstt";
        private const string FullBackupSuffix = "_FULL";
        private const string IncrementalBackupSuffix = "_LOGS";
        /// <summary>
        /// Local .bak path set by PrepareBackup and later cleaned up or recorded by
        /// BackupCompleted.
        /// </summary>
        private string _destinationPath;
        /// <summary>
        /// Last percent seen from SMO, so each progress event reports only the increase since the
        /// previous one.
        /// </summary>
        private long _oldPersentProgress;
        private readonly MsSqlManager _manager;
        /// <summary>
        /// Cloud folder built in GetBackupsetFiles; SetBackupSucceeded stores it as the last full
        /// backup folder.
        /// </summary>
        private string _cloudFolder;
        private readonly Account _account;
        private readonly ServerDatabase _database;
        private DateTime _backupInitialized;
        /// <summary>
        /// Stays false until SetBackupSucceeded is called; BackupCompleted uses it to choose
        /// between keeping and deleting the local file.
        /// </summary>
        private bool _backupSucceeded;
        private readonly ServerRepository _repository;
        private readonly bool _isFullBackup;
        private readonly IBackupSession _session;

        /// <summary>Occurs then preparing completed.</summary>
        public event EventHandler<PrepareBackupCompletedEventArgs> OnPreparingCompleted;

        /// <summary>Occurs then backup preparing started.</summary>
        public event EventHandler<PrepareBackupEventArgs> OnPrepareBackupStarted;

        /// <summary>Occurs then preparing backup tick.</summary>
        public event EventHandler<BackupProgressEventArgs> OnPreparingBackupProgress;

        /// <summary>
        /// Initializes a new instance of <see cref="MsSqlBackupManager"/> class.
        /// </summary>
        /// <param name="session">An instance of <see cref="IBackupSession"/> implementation.</param>
        /// <param name="account">Owner of managed database.</param>
        /// <param name="database">Database for backup.</param>
        /// <param name="repository">MS SQL repository implementation.</param>
        /// <param name="manager">MS SQL manager used to read actual backup dates.</param>
        /// <param name="isFullBackup">Full or incremental backup.</param>
        public MsSqlBackupManager(IBackupSession session, Account account, MsSqlDatabase database, MsSqlRepository repository, MsSqlManager manager, bool isFullBackup)
        {
            Guard.AgainstNull(session, "session");
            Guard.AgainstNull(account, "account");
            Guard.AgainstNull(database, "database");

            _account = account;
            _database = database;
            _isFullBackup = isFullBackup;
            _session = session;
            _repository = repository;
            _manager = manager;
        }

        /// <summary>
        /// Gets pending backup folder. This is used for uploading last backup and
        /// for deleting this folder if backup was interapted before the end.
        /// </summary>
        /// <returns>The path to backup folder in cloud storage.</returns>
        public string GetPendingBackupFolder()
        {
            return _repository.LoadPendingBackupFolder(_database);
        }

        /// <summary>
        /// Purges the pending backup folder. This used for deleting pending 
        /// backup folder if backup is canceled or fails.
        /// </summary>
        /// <param name="pendingBackupFolder">The pending backup folder.</param>
        public void PurgePendingBackupFolder(string pendingBackupFolder)
        {
            DeleteProcessor.DeleteFolder(_account, Environment.MachineName, pendingBackupFolder);
            // The pending record is cleared only after the delete call returns, so if the delete
            // throws, the folder stays recorded for a later purge.
            _repository.SavePendingBackupFolder(_database, string.Empty);
        }

        /// <summary>
        /// Sets Backup succeeded flag
        /// </summary>
        public void SetBackupSucceeded()
        {
            _backupSucceeded = true;
            _repository.SavePendingBackupFolder(_database, string.Empty);

            if (_isFullBackup)
            {
                // Incremental runs read this value (in GetBackupsetFiles) to nest their folders
                // under the latest full backup.
                _repository.SaveLastFullBackupFolder(_database, _cloudFolder);
            }
        }

        /// <summary>
        /// Gets the list of backupset files.
        /// </summary>
        public List<DataUnit> GetBackupsetFiles()
        {
            // The SQL backup has finished and the file exists before any cloud path is built; the
            // cloud timestamp is taken afterwards, so it can differ from the one in the local file
            // name.
            var backuptempPath = PrepareBackup();
            _backupInitialized = DateTime.Now;
            var now = _backupInitialized.ToString(DateTimeFormat, CultureInfo.InvariantCulture);

            if (_isFullBackup)
            {
                // {0} is a placeholder that string.Format fills with the database path further
                // down.
                _cloudFolder = "{0}\\" + now + FullBackupSuffix;
            }
            else
            {
                // Incremental folders are placed inside the last recorded full folder, which
                // already holds a formatted path.
                _cloudFolder = _repository.LoadLastFullBackupFolder(_database) + "\\" + now + IncrementalBackupSuffix;
            }

            var weakPath = _database.PathWeak();
            // Leading separators are trimmed and exactly two are prepended, e.g. "\srv\db" becomes
            // "\\srv\db".
            weakPath = @"\\" + weakPath.TrimStart(Path.DirectorySeparatorChar);

            _cloudFolder = string.Format(_cloudFolder, weakPath);

            // The folder is recorded as pending before the upload starts, so an interrupted run
            // can be found through GetPendingBackupFolder and purged.
            _repository.SavePendingBackupFolder(_database, _cloudFolder);

            // The cloud file keeps the same name as the local temp file.
            var cloudFullPath = Path.Combine(_cloudFolder, XPath.GetFileName(backuptempPath));

            var backupSetFile = new MSSqlBackupsetFile(backuptempPath, cloudFullPath) { BackupOption = BackupOption.IsMSSql };
            return new List<DataUnit> { backupSetFile };
        }

        /// <summary>
        /// Called when backup is completed. Deletes backup temp file.
        /// </summary>
        public void BackupCompleted()
        {
            CleanupTempFiles(_destinationPath);

            if (_backupSucceeded)
            {
                UpdateLastBackupTime();

                // The new local path is recorded so the next full or differential run can find
                // this file and delete it.
                SetLatestBakupFilename(_database, _isFullBackup, _destinationPath);
            }
        }

        /// <summary>
        /// Sets lastBackupTime.
        /// </summary>
        public void UpdateLastBackupTime()
        {
            // update last backup time
            _manager.SetActualBackupDates(new List<ServerDatabase> { _database });

            // Only the date matching the kind of backup just run is saved, using the value the
            // server reported after the refresh above.
            if (_isFullBackup)
            {
                _repository.SaveLastFullBackupDate(_database, _database.FullBackupDateFromServer);
            }
            else
            {
                _repository.SaveLastIncrementalBackupDate(_database, _database.IncrementalBackupDateFromServer);
            }
        }

        /// <summary>
        /// After a failed run the partial local file is removed; after success the keep-local
        /// policy decides what survives.
        /// </summary>
        private void CleanupTempFiles(string destPath)
        {
            if (_backupSucceeded)
            {
                ApplyKeepLocalBackupPolicy(destPath, _database.KeepLatestBackupLocal);
            }
            else
            {
                if (File.Exists(destPath))
                {
                    File.Delete(destPath);
                }
            }
        }

        private void SetLatestBakupFilename(ServerDatabase db, bool asForFullBackup, string destPath)
        {
            if (asForFullBackup)
                _repository.SetlatestFullBackupFilename(db, destPath);
            else
                _repository.SetlatestDiffBackupFilename(db, destPath);
        }

        /// <summary>
        /// With keepLatestBackupLocal, only the newest local file is kept: a new full removes the
        /// previous full and the previous differential, while a differential removes only the
        /// previous differential. Without it, the new file itself is deleted. A missing old file
        /// only logs a warning.
        /// </summary>
        private void ApplyKeepLocalBackupPolicy(string destPath, bool keepLatestBackupLocal)
        {
            if (keepLatestBackupLocal)
            {
                if (_isFullBackup)
                {
                    var outdatedPath = _repository.GetlatestFullBackupFilename(_database);
                    var outdatedPathDiff = _repository.GetlatestDiffBackupFilename(_database);

                    if (File.Exists(outdatedPath))
                    {
                        File.Delete(outdatedPath);
                    }
                    else
                    {
                        Log.Warn("Can't find outdated full backup files to delete");
                    }

                    if (File.Exists(outdatedPathDiff))
                    {
                        File.Delete(outdatedPathDiff);
                    }
                    else
                    {
                        Log.Warn("Can't find outdated differential backup files to delete");
                    }

                    // Only the full filename is updated here, so the differential record still
                    // points at the deleted file; the next differential run then logs a warning.
                    _repository.SetlatestFullBackupFilename(_database, destPath);
                }
                else
                {
                    string outdatedPath = _repository.GetlatestDiffBackupFilename(_database);

                    if (File.Exists(outdatedPath))
                    {
                        File.Delete(outdatedPath);
                    }
                    else
                    {
                        Log.Warn("Can't find outdated differential backup files to delete");
                    }

                    _repository.SetlatestDiffBackupFilename(_database, destPath);
                }
            }
            else
            {
                if (File.Exists(destPath))
                {
                    File.Delete(destPath);
                }
            }
        }

        private string PrepareBackup()
        {
            var databaseName = _database.DatabaseID;
            var destinationPath = GetDestinationPath(_database);
            _destinationPath = destinationPath;

            // UNC destinations skip the check because DriveInfo is built from a drive root; for
            // local paths the free space on that drive is compared against the database Size.
            if (!destinationPath.IsUnc() &&
                new Alphaleonis.Win32.Filesystem.DriveInfo(XPath.GetPathRoot(destinationPath)).TotalFreeSpace < _database.Size)
                throw new Exception(string.Format(Resources.TempFolderNotEnoughSpace, _database.InstanceName, _database.Name));

            var connection = BuildConnectionConnection(_database);

            try
            {
                // Zero disables the statement timeout, so a long backup is not cut off.
                connection.StatementTimeout = 0;
                // A non-pooled connection is closed for real by Disconnect in the finally block.
                var server = new Server(connection) { ConnectionContext = { NonPooledConnection = true } };
                Microsoft.SqlServer.Management.Smo.Backup backup = ConfigureBackup(databaseName, destinationPath);
                RaiseOnPrepareBackupStarted(new PrepareBackupEventArgs
                {
                    FileName = string.Format(@"{0}\{1}", _database.ServerUnit.Name, _database.Name),
                    Size = _database.Size
                });
                // The handler is attached before SqlBackup starts, so progress from the first
                // percent is reported.
                backup.PercentComplete += OnSqlBackupProgress;

                try
                {
                    backup.SqlBackup(server);
                }
                catch (Exception exception)
                {
                    Log.Error(exception, "SQL backup for database {0} failed. Shared sql management objects returns error: {1}", _database.DatabaseID, exception.Message);

                    // The error is logged and rethrown with its original stack; the finally block
                    // still disconnects.
                    throw;
                }
            }
            finally
            {
                connection.Disconnect();
            }

            // The real .bak size is reported both as total and processed size, then announced on
            // the session bus as bytes for the upload to process.
            var completedFileSize = new FileInfo(destinationPath).Length;
            RaiseOnPrepareCompleted(_database.DatabaseFile, completedFileSize, completedFileSize);
            _session.Bus
                .Event<BytesToProcess>()
                .Raise(completedFileSize);

            return destinationPath;
        }

        private string GetDestinationPath(ServerDatabase db)
        {
            // Example: TempBackupFolder "C:\Temp", server "SRV", ID "Sales" gives
            // "C:\Temp\mssql_SRV_Sales_<timestamp>_FULL.bak".
            return string.Format("{0}\\mssql_{1}_{2}_{3}{4}.bak",
                db.TempBackupFolder,
                db.ServerUnit.Name,
                db.DatabaseID,
                DateTime.Now.ToString(DateTimeFormat, CultureInfo.InvariantCulture), _isFullBackup ? FullBackupSuffix : IncrementalBackupSuffix);
        }

        private void OnSqlBackupProgress(object sender, PercentCompleteEventArgs e)
        {
            // Example: a change from 10 to 12 percent with Size 5000 gives part 2 and progress
            // 2*5000/100 = 100; multiplying before dividing avoids losing the value to integer
            // division.
            var part = e.Percent - _oldPersentProgress;
            RaiseOnPreparingBackupProgress(part * _database.Size / 100);
            _oldPersentProgress = e.Percent;
        }

        private Microsoft.SqlServer.Management.Smo.Backup ConfigureBackup(string sourcePath, string destinationPath)
        {
            var backup = ServerConnectionFactory.GetSqlSmoBackup();
            backup.Action = BackupActionType.Database;
            // The DatabaseID passed in from PrepareBackup is used as the database name.
            backup.Database = sourcePath;
            backup.Devices.Add(new BackupDeviceItem(destinationPath, DeviceType.File));
            backup.Checksum = true;
            backup.ContinueAfterError = true;
            // A notification at every 1 percent is what drives OnSqlBackupProgress.
            backup.PercentCompleteNotification = 1;
            // A database action with Incremental set makes SMO produce a differential backup.
            backup.Incremental = !_isFullBackup;
            backup.LogTruncation = BackupTruncateLogType.Truncate;
            return backup;
        }

        /// <summary>
        /// Raises the PrepareBackupStarted event.
        /// </summary>
        private void RaiseOnPrepareBackupStarted(PrepareBackupEventArgs prepareBackupEventArgs)
        {
            // Copying the delegate to a local first means a handler removed after the null check
            // cannot cause a null call.
            var handler = OnPrepareBackupStarted;
            if (handler != null)
            {
                handler(this, prepareBackupEventArgs);
            }
        }

        /// <summary>
        /// Raises the PrepareBackupProgress event.
        /// </summary>
        private void RaiseOnPreparingBackupProgress(long progress)
        {
            var handler = OnPreparingBackupProgress;
            if (handler != null)
            {
                handler(this, new BackupProgressEventArgs { Progress = progress });
            }
        }

        /// <summary>
        /// Raises the PrepareCompleted event.
        /// </summary>
        private void RaiseOnPrepareCompleted(string filename, long fileSize, long proccessedSize)
        {
            var handler = OnPreparingCompleted;
            if (handler != null)
            {
                handler(this, new PrepareBackupCompletedEventArgs { FileName = filename, Size = fileSize, ProcessedSize = proccessedSize });
            }
        }

        private static ServerConnection BuildConnectionConnection(ServerDatabase database)
        {
            var instanceName = database.InstanceName;

            // The default instance is reached by the machine name and a named instance by ".\name"
            // on the local machine; any other instance name is used unchanged.
            if (instanceName.Equals("MSSQLSERVER", StringComparison.OrdinalIgnoreCase))
            {
                instanceName = Environment.MachineName;
            }
            else if (database.ServerUnit.IsNamedInstance)
            {
                instanceName = $@".\{database.InstanceName}";
            }

            ServerConnection connection;

            if (database.WindowsAuthorizationUsed)
            {
                connection = ServerConnectionFactory.GetConnection(instanceName);
            }
            else
            {
                // The stored password is protected and is unprotected only when the connection is
                // built.
                connection = ServerConnectionFactory.GetConnection(
                    instanceName,
                    database.User,
                    ProtectString.Unprotect(database.Password));
            }

            return connection;
        }
    }
}
