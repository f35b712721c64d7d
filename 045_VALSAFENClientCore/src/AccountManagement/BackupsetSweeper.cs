/*
 * Removes one local account's backup setup and data from this device. UnTieAccount first matches
 * the login against stored accounts, ignoring case. It then pauses the backup queue and cancels
 * that login's backups. Next it stops the storage process, deletes per-user files, removes the
 * file/folder, advanced folder, SQL Server and Exchange backup sets, deletes the account record
 * and clears the last login. The queue is resumed in a finally block. Most steps catch their own
 * exceptions and append messages to one shared StringBuilder, so a failing step does not stop the
 * later ones, and that text becomes the returned result.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Alphaleonis.Win32.Filesystem;
using Operations;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Contracts.CentralManagement.DataContracts;
using VALSAFEN.Contracts.CentralManagement.ServiceContracts;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.TaskScheduler;
using BackupOption = VALSAFEN.Client.Core.Engines.Domain.BackupOption;
using NetworkConnectionType = VALSAFEN.Client.Core.Engines.Backup.NetworkConnectionType;

namespace VALSAFEN.Client.Core.AccountManagement
{
    public static class BackupsetSweeper
    {
        /// <summary>
        /// Handed to PauseBackupQueue as 600000 ms. UnTieAccount also resumes the queue explicitly
        /// in its finally block.
        /// </summary>
        const long AutoResumeTimeoutMs = 10 * 60 * 1000; // 10 min

        /// <summary>
        /// Returns the warning text when the login is unknown. Otherwise it returns whatever the
        /// steps appended to the log, which is an empty string when none of them logged anything.
        /// </summary>
        public static string UnTieAccount(string userName)
        {
            var log = new StringBuilder();
            var operationName = "UnTieAccount [" + userName + "]";
            // Nests under the ambient operation when there is one, otherwise starts a new
            // operation, so op is never null inside this block.
            using (var op = Operation.Current?.Operation(operationName) ?? new Operation(operationName))
            {
                op.Info("Checking if Account '{0}' exists...", userName);
                var accountRepository = new AccountRepository(DB.DB.Config());

                // The comparison is ordinal and case-insensitive, so "Alice" matches a stored
                // "alice". This early return happens before the queue is paused, so there is
                // nothing to resume.
                if (accountRepository.LoadAll().FirstOrDefault(item => String.Compare(userName, item.Login, StringComparison.OrdinalIgnoreCase) == 0) == null)
                {
                    var warnLogMessage = string.Format("Account '{0}' does not exists on current device. Ignoring command", userName);
                    op.Warn(warnLogMessage);
                    return warnLogMessage;
                }

                op.Info("Connecting with ObraLio Service...");
                var agentServiceClient = AgentServiceClient.Instance;
                agentServiceClient.Init();
                // Pause sits inside the try, so ResumeBackupQueue runs even if pausing, cancelling
                // or any removal step throws.
                try
                {
                    op.Info("Pausing backups...");
                    agentServiceClient.PauseBackupQueue(AutoResumeTimeoutMs);

                    op.Info("Cancelling all backups for the '{0}' account...", userName);
                    // Running backups for this login are stopped before its files, backup sets and
                    // records are removed below.
                    agentServiceClient.CancelBackups(userName);

                    // ValleLin is closed before its database files are deleted, because a running
                    // process may still hold them open and make the deletes fail.
                    TryCloseValleLin(userName, log);
                    // Not wrapped in SafeExecute. TryDeletePath handles each path's errors itself,
                    // and its errors never reach the returned log.
                    TryDeleteAccountFiles(userName);
                    // Must run before TryDeleteCredentials, because it loads the Account through
                    // the same repository and that record is deleted in the next step.
                    TryRemoveAllBackupSets(userName, accountRepository, log);
                    TryDeleteCredentials(userName, log);
                    // Unlike the preceding steps, an exception here is not caught locally; it
                    // leaves UnTieAccount after the finally block has resumed the queue.
                    ClearLastLogin(userName);
                }
                finally
                {
                    agentServiceClient.ResumeBackupQueue();
                }

                // Concatenated messages from every failed or warning step, one per line.
                return log.ToString();
            }
        }

        /// <summary>
        /// Changes the config only when the stored last login equals userName, ignoring case. A
        /// null LastLogin compares as different, so nothing is saved.
        /// </summary>
        static void ClearLastLogin(string userName)
        {
            if (string.Compare(Config.Instance.LastLogin, userName, StringComparison.OrdinalIgnoreCase) != 0)
                return;

            Config.Instance.LastLogin = null;
            Config.Instance.Save();
        }

        /// <summary>
        /// Deletes the stored account record through a fresh repository. Any exception is added to
        /// log by SafeExecute instead of being thrown.
        /// </summary>
        static void TryDeleteCredentials(string userName, StringBuilder log)
        {
            using (var op = Operation.Current?.Operation("TryDeleteCredentials"))
            {
                SafeExecute(() =>
                {
                    var accountRepository = new AccountRepository(DB.DB.Config());
                    accountRepository.Delete(userName);
                }, op, log);
            }
        }

        /// <summary>
        /// The factory is used only for the two per-user database file paths. Each of the five
        /// paths goes through TryDeletePath, which retries on its own.
        /// </summary>
        static void TryDeleteAccountFiles(string userName)
        {
            using (Operation.Current?.Operation("TryDeleteAccountFiles"))
            {
                var factory = new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, userName);

                TryDeletePath(factory.ProtectDbFilePath);
                TryDeletePath(factory.RecoverDbFilePath);
                TryDeletePath(UserSettings.GetFilePath(userName));
                TryDeletePath(ApplicationSettings.CsvReportsFolderFor(userName));
                TryDeletePath(ApplicationSettings.CsvErrorReportsFolderFor(userName));
            }
        }

        /// <summary>
        /// Retries deleting a file, or a directory with its contents, for up to 30 seconds. After a
        /// failed attempt it logs the error and waits 1 second. A path that does not exist ends the
        /// loop on the first pass. A locked file gets roughly 30 attempts and is then left in place
        /// without any exception reaching the caller.
        /// </summary>
        static void TryDeletePath(string fileSystemPath)
        {
            using (var op = Operation.Current?.Operation("TryDeletePath " + fileSystemPath + "..."))
            {
                var sw = Stopwatch.StartNew();
                do
                {
                    try
                    {
                        if (File.Exists(fileSystemPath))
                        {
                            File.Delete(fileSystemPath);
                        }
                        else if (Directory.Exists(fileSystemPath))
                        {
                            Directory.Delete(fileSystemPath, true);
                        }                        
                    }
                    catch (Exception ex)
                    {
                        op?.Error(ex);
                        Thread.Sleep(1000);
                    }
                    
                    // Success is judged by whether the path still exists, not by whether an
                    // exception was thrown.
                    if (!File.Exists(fileSystemPath) && !Directory.Exists(fileSystemPath))
                    {
                        break;
                    }
                } while (sw.Elapsed < TimeSpan.FromSeconds(30));
            }
        }

        /// <summary>
        /// Process.Kill returns without waiting for the process to exit. TryDeletePath's retries
        /// run while its files may still be held. Kill failures are appended to log by SafeExecute.
        /// </summary>
        static void TryCloseValleLin(string userName, StringBuilder log)
        {
            using (var op = Operation.Current?.Operation("TryCloseValleLin"))
            {
                SafeExecute(() =>
                {
                    // 5.24.2.2: Assume ValleLin instance belong to account
                    var vallelinProcess = Process.GetProcessesByName("ValleLin").FirstOrDefault();

                    // Only the first process with that name is considered; no matching process
                    // means there is nothing to close.
                    if (vallelinProcess == null)
                        return;

                    // ValleLin is killed only when the account being removed is the last logged-in
                    // one, so a storage process serving another user is left running.
                    if (string.Compare(Config.Instance.LastLogin, userName, StringComparison.OrdinalIgnoreCase) != 0)
                        return;

                    vallelinProcess.Kill();
                }, op, log);
            }
        }

        /// <summary>
        /// One operation is shared by all four removals and disposed in finally.
        /// ExecRemoveBackupSet catches its own errors, so SafeExecute here mainly catches a failing
        /// ar.Load. In that case none of the four removals run.
        /// </summary>
        static void TryRemoveAllBackupSets(string userName, AccountRepository ar, StringBuilder log)
        {
            var op = Operation.Current?.Operation("TryRemoveAllBackupSets");
            try
            {
                SafeExecute(() =>
                {
                    var account = ar.Load(userName);

                    // The four removals run in sequence, and each reports independently, so a
                    // failed one does not skip the rest.
                    ExecRemoveBackupSet(RemoveFileFolderBackupset, account, op, log);
                    ExecRemoveBackupSet(RemoveAdvFolderBackupset, account, op, log);
                    ExecRemoveBackupSet(RemoveSqlServerBackupset, account, op, log);
                    ExecRemoveBackupSet(RemoveExchangeServerBackupset, account, op, log);
                }, op, log);
            }
            finally
            {
                op?.Dispose();
            }
        }

        /// <summary>
        /// Swallows every exception. Only the message goes into log, while op receives the full
        /// exception.
        /// </summary>
        static void SafeExecute(Action action, Operation op, StringBuilder log)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                log.AppendLine(e.Message);
                op.Error(e);
            }
        }

        /// <summary>
        /// A false result of func, thrown exceptions and warnings all reach the log.
        /// </summary>
        public static void ExecRemoveBackupSet(RemoveBackupsetFunc func, Account account, Operation op, StringBuilder log)
        {
            // Falls back to a new root operation when the caller passes null, for example when no
            // ambient operation existed.
            op = op ?? new Operation("ExecRemoveBackupSet");
            op.Info("Removing {0} BackupSet...", func);
            try
            {
                bool isWarning;
                string warningDetails;
                if (!func(account, out isWarning, out warningDetails))
                {
                    // For a failing SQL removal this produces "Error: removing
                    // RemoveSqlServerBackupset BackupSet failed".
                    var failMessage = string.Format("Error: removing {0} BackupSet failed", func.Method.Name);
                    op.Warn(failMessage);
                    log.AppendLine(failMessage);
                }
                // Checked independently of the result, so a successful call with a warning still
                // logs it, and a false result logs both messages.
                if (isWarning)
                {
                    op.Warn(warningDetails);
                    log.AppendLine(warningDetails);
                }
            }
            catch (Exception exc)
            {
                op.Error(exc);
                // Appends the full exception text, unlike SafeExecute, which keeps only the
                // message.
                log.AppendLine(string.Format("Error: {0}", exc));
            }
        }

        public static bool RemoveFileFolderBackupset(Account account, out bool isWarning, out string warningDetails)
        {
            using (var operation = Operation.Current?.Operation())
            {
                // Throws before the try, so a null account escapes this method and is caught by
                // ExecRemoveBackupSet.
                System.Guard.AgainstNull(account, nameof(account));
                isWarning = false;
                warningDetails = string.Empty;

                try
                {
                    // Server-side monitor events are removed first, then the local online backup
                    // schedule.
                    RemoveMonitorEvents(account, EventBackupType.Online);
                    BackupScheduler.UnscheduleOnlineBackup(account.Login);

                    var backupCacheRepository = new CacheRepository();
                    // Per-file IO or access errors only set the warning and the loop continues.
                    // Any other exception jumps to the outer catch and returns false.
                    foreach (var path in backupCacheRepository.GetCachedPathes(account.Login))
                    {
                        try
                        {
                            DeleteFile(path);
                        }
                        catch (Exception exc) when (exc is System.IO.IOException || exc is UnauthorizedAccessException)
                        {
                            SysLog.Warn(exc, "Error occured during file {0} removal", path);
                            isWarning = true;
                            // The same resource text is used however many files fail; the details
                            // go to SysLog.
                            warningDetails = Resources.BackupsetSweeper_RemoveFileFolderBackupset_NOTE__There_was_a_problem_during_cache_files_removal__Refer_the_log_file_for_details;
                        }
                    }
                    // Cached path records are cleared even when some of the files could not be
                    // deleted.
                    backupCacheRepository.DeleteCachedPathes(account.Login);

                    var scanSettingsRepository = new ScanSettingsRepository(account, DB.DB.Config());
                    // When no scan settings exist, new ones are created, so DoNotScan is persisted
                    // in both cases.
                    var scanSettings = scanSettingsRepository.Load() ?? scanSettingsRepository.New();
                    scanSettings.DoNotScan = true;
                    scanSettingsRepository.Save(scanSettings);

                    var backupsetRepository = new BackupsetRepository();
                    // Deletes the backup set entries stored under each of the three option flags
                    // for this login.
                    backupsetRepository.Delete(account.Login, BackupOption.IsOnlineBackup);
                    backupsetRepository.Delete(account.Login, BackupOption.IsFolder);
                    backupsetRepository.Delete(account.Login, BackupOption.IsLiveProtect);

                    var networkConnectionRepository = new NetworkConnectionRepository();
                    networkConnectionRepository.RemoveAll(account.Login, NetworkConnectionType.OnlineBackupNetConnection);

                    BackupScheduler.StopLiveProtect(account.Login);
                }
                catch (Exception exc)
                {
                    // Returns false, but isWarning and warningDetails keep any values set by the
                    // file loop, so ExecRemoveBackupSet logs both.
                    operation?.Error(exc, exc.Message);
                    return false;
                }

                return true;
            }
        }

        public static bool RemoveAdvFolderBackupset(Account account, out bool isWarning, out string warningDetails)
        {
            using (var operation = Operation.Current?.Operation())
            {
                isWarning = false;
                warningDetails = string.Empty;
                try
                {
                    var networkConnectionRepository = new NetworkConnectionRepository();
                    networkConnectionRepository.RemoveAll(account.Login, NetworkConnectionType.ImageStreamNetConnection);

                    RemoveMonitorEvents(account, EventBackupType.ImageStream);
                    BackupScheduler.UnscheduleImageStreamBackup(account.Login);

                    var imageStreamRepo = new ImageStreamRepository();
                    var imageStreamUnits = imageStreamRepo.GetSettings(account);
                    // If stored settings list folders, an empty folder list is saved to the web
                    // under the same settings id, and success means a non-null response. Otherwise
                    // only the local repository is deleted. Three folders take the web path. A
                    // null folder list makes the lifted comparison false, which selects the local
                    // path.
                    return imageStreamUnits != null && imageStreamUnits.ImageStreamFolders?.Count > 0
                        ? imageStreamRepo.SaveSettingsToWeb(account, new ImageStreamFolderUnit[] { }, account.SendEmailReport, account.Email, false, null, null, settingsId: imageStreamUnits.ImageStreamSettingsId) != null
                        : new ImageStreamRepository().DeleteLocalRepository(account);
                }
                catch (Exception exc)
                {
                    operation?.Error(exc);
                    return false;
                }
            }
        }

        public static bool RemoveSqlServerBackupset(Account account, out bool isWarning, out string warningDetails)
        {
            using (var operation = Operation.Current?.Operation())
            {
                isWarning = false;
                warningDetails = string.Empty;
                try
                {
                    RemoveMonitorEvents(account, EventBackupType.MsSql);
                    // Only the FullLocalRemoteDatalag schedule type is unscheduled before the
                    // known databases are cleared.
                    BackupScheduler.UnscheduleMSSqlBackup(account.Login, BackupScheduleTypes.FullLocalRemoteDatalag);

                    var msSqlRepository = new MsSqlRepository(account.Login);
                    msSqlRepository.DeleteKnownDatabases();
                }
                catch (Exception exc)
                {
                    operation?.Error(exc);
                    return false;
                }
                return true;
            }
        }

        public static bool RemoveExchangeServerBackupset(Account account, out bool isWarning, out string warningDetails)
        {
            using (var operation = Operation.Current?.Operation())
            {
                isWarning = false;
                warningDetails = string.Empty;
                try
                {
                    RemoveMonitorEvents(account, EventBackupType.Exchange);
                    // Same sequence as the SQL Server removal: monitor events, then the schedule,
                    // then the known database list.
                    BackupScheduler.UnscheduleExchangeBackup(account.Login, BackupScheduleTypes.FullLocalRemoteDatalag);

                    var exchangeRepository = new ExchangeRepository(account.Login, new WindowsCredentials("fakeLogin", "fakepwd"));
                    exchangeRepository.DeleteKnownDatabases();
                }
                catch (Exception exc)
                {
                    operation?.Error(exc);
                    return false;
                }
                return true;
            }
        }

        static void DeleteFile(string filePath)
        {
            // Converts to the filesystem library's long-path form before the check. A missing file
            // is skipped without error.
            string longPath = Path.GetLongPath(filePath);
            if (File.Exists(longPath))
                File.Delete(longPath);
        }

        /// <summary>
        /// Exceptions from the service call are not caught here; they reach the calling removal
        /// method, which returns false.
        /// </summary>
        static void RemoveMonitorEvents(Account account, EventBackupType backupType)
        {
            using (var operation = Operation.Current?.Operation())
            {
                if (string.IsNullOrEmpty(account.AuthToken))
                {
                    // 5.19.6.48665 fix: ignore changing backupset if unauthenticated
                    operation?.Warn("Skip removing monitor events because account is not authenticated");
                    return;
                }
                // Filters events by login, this machine's name, the account's entity and one
                // backup type.
                var request = new RemoveMonitorEventFilter
                {
                    Username = account.Login,
                    Systemname = Environment.MachineName,
                    EntityId = account.EntityId,
                    EventBackupType = backupType,
                    RemoveMonitorEventFilterOption = RemoveMonitorEventFilterOption.Entity
                };

                // The client is disposed by the using block once the single call completes.
                using (var c = WS.Init<ICentralManagementService>())
                    c.Channel.RemoveMonitorEvents(request, account.AuthToken, tokenAccountType: AccountType.Administrator);
            }            
        }

        /// <summary>
        /// Unlike the other removals, this one opens no Operation and reports errors only to
        /// SysLog.
        /// </summary>
        public static bool RemoveBaremetalBackupset(Account account, out bool isWarning, out string warningDetails)
        {
            isWarning = false;
            warningDetails = string.Empty;
            try
            {
                RemoveMonitorEvents(account, EventBackupType.BareMetal);
                BackupScheduler.UnscheduleBaremetalBackup(account.Login, BackupScheduleTypes.FullLocalRemoteDatalag);
                var server = new InfiniscaleServer(account.Credentials);
                // Passes null settings. The token and refresh callbacks read Global.Account, not
                // the account argument.
                server.SetBareMetalSettings(null, () => Global.Account.AuthToken, () => Global.Account.RefreshInformation(), default(CancellationToken));
                return true;
            }
            catch (Exception exc)
            {
                SysLog.Error(exc);
                return false;
            }
        }
    }
}
