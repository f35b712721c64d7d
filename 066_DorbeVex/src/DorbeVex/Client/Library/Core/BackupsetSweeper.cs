/*
 * Unties a local user account from this machine. Given a login, it finds the stored account,
 * pauses the agent's backup queue and cancels that user's backups. It then, in a fixed order,
 * kills the client process if that user logged in last, deletes the per-user database, settings
 * and report files, removes the four kinds of backupsets, deletes the account record and clears
 * the remembered last login. Most steps run through SafeExecute or ExecRemoveBackupSet, which turn
 * exceptions into lines of one shared StringBuilder, so a failing step does not stop later ones;
 * that text is what UnTieAccount returns. Each backupset remover has the RemoveBackupsetFunc
 * shape, returning success plus a warning flag and details, and each removes its
 * central-management monitor events and unschedules its backup type.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using Operations;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using VALSAFEN.Contracts.CentralManagement.ServiceContracts;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Repositories;
using DorbeVex.Common;
using DorbeVex.Common.DB;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;

namespace DorbeVex.Client.Library.Core
{
    public static class BackupsetSweeper
    {
        /// <summary>
        /// Name matched by KillClientProcess; Process.GetProcessesByName expects the process name
        /// without the .exe extension.
        /// </summary>
        private const string ClientProcessName = "ClientProcess";

        /// <summary>
        /// Returns either the not-found warning or the accumulated failure and warning lines of the
        /// untie steps; an empty string means no step that writes to the log reported anything.
        /// </summary>
        public static string UnTieAccount(string userName)
        {
            var log = new StringBuilder();
            var message = "Untie account " + userName + ".";
            // Nests under the ambient operation when one exists, so the untie steps appear as its
            // children; otherwise a new root operation is created and disposed here.
            using (var operation = Operation.Current?.Operation(message) ?? new Operation(message))
            {
                operation.Info("Looking up account " + userName + ".");
                var accountRepository = new AccountRepository(DB.Config());
                var accounts = accountRepository.LoadAll();
                // Logins are compared ordinally and case-insensitively, as in ResetLastLogin and
                // KillClientProcess; if several logins differ only by case, the first one loaded
                // wins.
                var account = accounts.FirstOrDefault(a => string.Compare(userName, a.Login, StringComparison.OrdinalIgnoreCase) == 0);
                IAgentServiceClient agentService;
                if (account == null)
                {
                    var warning = "Account " + userName + " was not found.";
                    operation.Warn(warning);
                    // Nothing has been paused or changed yet, so this early return leaves the
                    // machine untouched.
                    return warning;
                }

                operation.Info("Connecting to the agent service.");
                agentService = AgentServiceClient.Instance;
                agentService.Init();
                try
                {
                    operation.Info("Pausing the backup queue.");
                    // The queue stays paused during teardown so that no backup for this account
                    // starts against data that is being deleted.
                    agentService.PauseBackupQueue(600000L);
                    operation.Info("Cancelling backups of " + userName + ".");
                    agentService.CancelBackups(userName);
                    // Order matters: the client process is killed before its databases and
                    // settings files are deleted. Backupsets are removed while the account record
                    // still exists, because RemoveBackupsets reloads the account from the
                    // repository.
                    KillClientProcess(userName, log);
                    DeleteUserFiles(userName);
                    RemoveBackupsets(userName, accountRepository, log);
                    DeleteAccount(userName, log);
                    // Runs last because KillClientProcess above reads the remembered last login to
                    // decide whether the running client belongs to this user.
                    ResetLastLogin(userName);
                }
                finally
                {
                    // Resumes the queue even when a step throws, so a failing step does not leave
                    // backups paused.
                    agentService.ResumeBackupQueue();
                }
                return log.ToString();
            }
        }

        /// <summary>
        /// Clears and saves the last login only when it names this user, ignoring case; a different
        /// or null last login is left alone and the config is not saved.
        /// </summary>
        private static void ResetLastLogin(string userName)
        {
            if (string.Compare(Config.Instance.LastLogin, userName, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return;
            }
            Config.Instance.LastLogin = null;
            Config.Instance.Save();
        }

        /// <summary>
        /// A failure is appended to the log instead of being thrown, so ResetLastLogin still runs
        /// afterwards.
        /// </summary>
        private static void DeleteAccount(string userName, StringBuilder log)
        {
            using (var operation = Operation.Current?.Operation())
            {
                SafeExecute(() =>
                {
                    var accountRepository = new AccountRepository(DB.Config());
                    accountRepository.Delete(userName);
                }, operation, log);
            }
        }

        /// <summary>
        /// Removes the user's protect and recover SQLite databases, the user settings file and both
        /// CSV report folders. Missing paths are skipped by DeletePath, and failures go only to the
        /// operation log, not to the returned untie text.
        /// </summary>
        private static void DeleteUserFiles(string userName)
        {
            using (Operation.Current?.Operation())
            {
                var databaseFactory = new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, userName);
                DeletePath(databaseFactory.ProtectDbFilePath);
                DeletePath(databaseFactory.RecoverDbFilePath);
                DeletePath(UserSettings.GetFilePath(userName));
                DeletePath(ApplicationSettings.CsvReportsFolderFor(userName));
                DeletePath(ApplicationSettings.CsvErrorReportsFolderFor(userName));
            }
        }

        /// <summary>
        /// Retries for up to about 30 seconds until the path no longer exists as a file or
        /// directory, sleeping one second after each attempt that throws. A path that is already
        /// missing ends the loop on the first pass. Directories are deleted recursively. If the
        /// path still exists after the deadline, the method returns without reporting it.
        /// </summary>
        private static void DeletePath(string path)
        {
            using (var operation = Operation.Current?.Operation("Delete " + path + "."))
            {
                var stopwatch = Stopwatch.StartNew();
                do
                {
                    try
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        else if (Directory.Exists(path))
                        {
                            Directory.Delete(path, true);
                        }
                    }
                    catch (Exception exception)
                    {
                        // With no ambient operation, operation is null and the error is not
                        // recorded anywhere.
                        operation?.Error(exception);
                        Thread.Sleep(1000);
                    }
                    // Checked after every attempt, whether or not it threw, so the loop ends as
                    // soon as the path is gone.
                    if (!File.Exists(path) && !Directory.Exists(path))
                    {
                        break;
                    }
                } while (stopwatch.Elapsed < TimeSpan.FromSeconds(30d));
            }
        }

        /// <summary>
        /// Only the first process with the client name is looked at. It is killed only when the
        /// remembered last login matches this user; otherwise a client running for another user is
        /// left alone.
        /// </summary>
        private static void KillClientProcess(string userName, StringBuilder log)
        {
            using (var operation = Operation.Current?.Operation())
            {
                SafeExecute(() =>
                {
                    var process = Process.GetProcessesByName(ClientProcessName).FirstOrDefault();
                    if (process == null)
                    {
                        return;
                    }
                    if (string.Compare(Config.Instance.LastLogin, userName, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        return;
                    }
                    process.Kill();
                }, operation, log);
            }
        }

        /// <summary>
        /// Reloads the account by login, then runs the four removers in a fixed order.
        /// ExecRemoveBackupSet catches and logs each remover's failure, so one failing backupset
        /// type does not stop the others. If operation is null here, ExecRemoveBackupSet creates
        /// its own.
        /// </summary>
        private static void RemoveBackupsets(string userName, AccountRepository accountRepository, StringBuilder log)
        {
            using (var operation = Operation.Current?.Operation())
            {
                SafeExecute(() =>
                {
                    var account = accountRepository.Load(userName);
                    ExecRemoveBackupSet(RemoveFileFolderBackupset, account, operation, log);
                    ExecRemoveBackupSet(RemoveAdvFolderBackupset, account, operation, log);
                    ExecRemoveBackupSet(RemoveSqlServerBackupset, account, operation, log);
                    ExecRemoveBackupSet(RemoveExchangeServerBackupset, account, operation, log);
                }, operation, log);
            }
        }

        /// <summary>
        /// Swallows any exception from the action, appending only its message to the untie log and
        /// the full exception to the operation when one exists.
        /// </summary>
        private static void SafeExecute(Action action, Operation operation, StringBuilder log)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception exception)
            {
                log.AppendLine(exception.Message);
                operation?.Error(exception);
            }
        }

        /// <summary>
        /// A false result of the remover, warnings and thrown exceptions all reach the log.
        /// </summary>
        public static void ExecRemoveBackupSet(RemoveBackupsetFunc func, Account account, Operation op, StringBuilder log)
        {
            // A null operation is replaced with a new root operation, so op needs no null checks
            // below.
            if (op == null)
            {
                op = new Operation("Remove backupset");
            }
            // Formatting the delegate gives its type name; the failure lines below use
            // func.Method.Name to name the specific remover.
            op.Info(string.Format("Executing {0}.", func));
            try
            {
                bool isWarning;
                string warningDetails;
                if (!func.Invoke(account, out isWarning, out warningDetails))
                {
                    op.Warn(string.Format("Failed: {0}", func.Method.Name));
                    log.AppendLine(string.Format("Failed: {0}", func.Method.Name));
                }
                // Warnings are reported even when the remover returned true. For example,
                // RemoveFileFolderBackupset succeeds with a warning when some cached files could
                // not be deleted.
                if (!isWarning)
                {
                    return;
                }
                op.Warn(warningDetails);
                log.AppendLine(warningDetails);
            }
            catch (Exception exception)
            {
                op.Error(exception);
                log.AppendLine(string.Format("Failed: {0}", exception));
            }
        }

        /// <summary>
        /// Removes monitor events, the online backup schedule, cached local files and their
        /// records. It then turns scanning off, deletes the Files, Folders and Libraries backupset
        /// entries and the online backup network connections, and stops live protection. Any
        /// exception outside the per-file loop makes it return false. An IO or access error on a
        /// single cached file only sets the warning, so the remaining files are still tried.
        /// </summary>
        public static bool RemoveFileFolderBackupset(Account account, out bool isWarning, out string warningDetails)
        {
            using (var operation = Operation.Current?.Operation())
            {
                Guard.AgainstNull(account, nameof(account));
                isWarning = false;
                warningDetails = string.Empty;
                try
                {
                    RemoveMonitorEvents(account, EventBackupType.FileFolder);
                    BackupScheduler.UnscheduleOnlineBackup(account.Login);
                    var cacheRepository = new CacheRepository();
                    var cachedPaths = cacheRepository.GetCachedPathes(account.Login);
                    ScanSettingsRepository scanSettingsRepository;
                    SmartScanner.SmartScannerSettings scanSettings;
                    BackupsetRepository backupsetRepository;
                    NetworkConnectionRepository networkConnectionRepository;
                    foreach (var cachedPath in cachedPaths)
                    {
                        try
                        {
                            DeleteCachedFile(cachedPath);
                        }
                        catch (Exception exception) when (exception is System.IO.IOException || exception is UnauthorizedAccessException)
                        {
                            SysLog.Warn(exception, "Failed to remove cached file {0}.", new object[] { cachedPath });
                            isWarning = true;
                            warningDetails = Resources.BackupsetSweeper_RemoveFileFolderBackupset_NOTE__There_was_a_problem_during_cache_files_removal__Refer_the_log_file_for_details;
                        }
                    }
                    // Cache records are deleted after the loop even if some files failed, so files
                    // that could not be removed stop being tracked.
                    cacheRepository.DeleteCachedPathes(account.Login);
                    scanSettingsRepository = new ScanSettingsRepository(account, DB.Config());
                    // Load(false) may return null; a new settings object is then created, so
                    // DoNotScan is saved either way.
                    scanSettings = scanSettingsRepository.Load(false) ?? scanSettingsRepository.New();
                    scanSettings.DoNotScan = true;
                    scanSettingsRepository.Save(scanSettings);
                    backupsetRepository = new BackupsetRepository();
                    backupsetRepository.Delete(account.Login, BackupOption.Files);
                    backupsetRepository.Delete(account.Login, BackupOption.Folders);
                    backupsetRepository.Delete(account.Login, BackupOption.Libraries);
                    networkConnectionRepository = new NetworkConnectionRepository();
                    networkConnectionRepository.RemoveAll(account.Login, NetworkConnectionType.OnlineBackupNetConnection);
                    BackupScheduler.StopLiveProtect(account.Login);
                }
                catch (Exception exception)
                {
                    operation?.Error(exception, exception.Message);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Removes image-stream connections, monitor events and the schedule. If the stored
        /// settings list folders, it sends an empty folder list to the web under the same settings
        /// id and succeeds when that call returns non-null. Otherwise it deletes the local
        /// repository and returns that result. It never raises the warning flag.
        /// </summary>
        public static bool RemoveAdvFolderBackupset(Account account, out bool isWarning, out string warningDetails)
        {
            using (var operation = Operation.Current?.Operation())
            {
                isWarning = false;
                warningDetails = string.Empty;
                bool result;
                try
                {
                    var networkConnectionRepository = new NetworkConnectionRepository();
                    networkConnectionRepository.RemoveAll(account.Login, NetworkConnectionType.ImageStreamNetConnection);
                    RemoveMonitorEvents(account, EventBackupType.AdvancedFolder);
                    BackupScheduler.UnscheduleImageStreamBackup(account.Login, null);
                    ImageStreamSettings settings = new ImageStreamRepository(null, null).GetSettings(account);
                    if (settings != null && settings.ImageStreamFolders != null && settings.ImageStreamFolders.Count > 0)
                    {
                        result = (object)new ImageStreamRepository(null, null).SaveSettingsToWeb(account, Array.Empty<ImageStreamFolderUnit>(), account.SendEmailReport, account.Email, false, null, null, settings.ImageStreamSettingsId) != null;
                    }
                    else
                    {
                        result = new ImageStreamRepository(null, null).DeleteLocalRepository(account);
                    }
                }
                catch (Exception exception)
                {
                    result = false;
                    operation?.Error(exception);
                }
                return result;
            }
        }

        /// <summary>
        /// Unschedules every SQL Server schedule type for the login and calls DeleteKnownDatabases
        /// on the user's MsSqlRepository. Any exception gives false, with no warning.
        /// </summary>
        public static bool RemoveSqlServerBackupset(Account account, out bool isWarning, out string warningDetails)
        {
            using (var operation = Operation.Current?.Operation())
            {
                isWarning = false;
                warningDetails = string.Empty;
                try
                {
                    RemoveMonitorEvents(account, EventBackupType.SqlServer);
                    BackupScheduler.UnscheduleMSSqlBackup(account.Login, BackupScheduleTypes.All);
                    var msSqlRepository = new MsSqlRepository(account.Login);
                    msSqlRepository.DeleteKnownDatabases();
                }
                catch (Exception exception)
                {
                    operation?.Error(exception);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Same sequence as RemoveSqlServerBackupset, for Exchange Server: monitor events, every
        /// schedule type, then the repository's known databases. Any exception gives false.
        /// </summary>
        public static bool RemoveExchangeServerBackupset(Account account, out bool isWarning, out string warningDetails)
        {
            using (var operation = Operation.Current?.Operation())
            {
                isWarning = false;
                warningDetails = string.Empty;
                try
                {
                    RemoveMonitorEvents(account, EventBackupType.ExchangeServer);
                    BackupScheduler.UnscheduleExchangeBackup(account.Login, BackupScheduleTypes.All);
                    var exchangeRepository = new ExchangeRepository(account.Login, new WindowsCredentials("<domain>", "<user>", "<password>"));
                    exchangeRepository.DeleteKnownDatabases();
                }
                catch (Exception exception)
                {
                    operation?.Error(exception);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// AlphaFS Path.GetLongPath turns the cached path into its long-path form, so paths longer
        /// than MAX_PATH can still be deleted. A file that is already missing is skipped without
        /// error.
        /// </summary>
        private static void DeleteCachedFile(string path)
        {
            var longPath = Path.GetLongPath(path);
            if (File.Exists(longPath))
            {
                File.Delete(longPath);
            }
        }

        /// <summary>
        /// Asks the central management service to remove all monitor events of one backup type for
        /// this login, machine and entity. Without an auth token it only warns and returns, so the
        /// calling remover carries on without an error.
        /// </summary>
        private static void RemoveMonitorEvents(Account account, EventBackupType eventBackupType)
        {
            using (var operation = Operation.Current?.Operation())
            {
                if (string.IsNullOrEmpty(account.AuthToken))
                {
                    operation?.Warn("The account has no authentication token; monitor events were not removed.");
                    return;
                }
                var filter = new RemoveMonitorEventFilter
                {
                    Username = account.Login,
                    Systemname = Environment.MachineName,
                    EntityId = account.EntityId,
                    EventBackupType = eventBackupType,
                    RemoveMonitorEventFilterOption = RemoveMonitorEventFilterOption.All
                };
                // The service wrapper is disposed right after the single call.
                using (var service = WS.Init<ICentralManagementService>(3))
                {
                    service.Channel.RemoveMonitorEvents(filter, account.AuthToken, AccountType.User);
                }
            }
        }
    }
}
