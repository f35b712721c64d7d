/*
 * Static front for scheduling, loading and unscheduling backup tasks, and for launching the upload
 * agent process directly. Every scheduling call is forwarded to one lazily created
 * BackupSchedulerEngine. That engine is either a direct implementation built around the upload
 * agent path, or an SDK-based one that talks through a communicator bound to Global.Account. The
 * choice is cached until ClearEngine. GetNextRunTime combines the loaded full and incremental
 * tasks into one UTC time. The Start* methods build "backupnow" command lines from the login, a
 * run mode, an optional end time, protected executor credentials and a backup session id.
 * StartUploadAgent then starts sosuploadagent.exe with those arguments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Threading;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.Pinvoke;
using VALSAFEN.Integration.Scheduler2.TaskScheduler;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using DorbeVex.Client.Library.Tools;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Schedule
{
    public static class BackupScheduler
    {
        /// <summary>
        /// Null until the first access, and null again after ClearEngine.
        /// </summary>
        private static BackupSchedulerEngine _backupSchedulerEngine;

        private static BackupSchedulerEngine BackupSchedulerEngine
        {
            get => _backupSchedulerEngine ?? (_backupSchedulerEngine = DefineEngine());
            set => _backupSchedulerEngine = value;
        }

        /// <summary>
        /// Uses the direct engine when running in the domain named ObraLio.Service.exe or as an
        /// administrator; otherwise scheduling goes through the SDK engine. The choice is made once
        /// and reused.
        /// </summary>
        private static BackupSchedulerEngine DefineEngine()
        {
            return AppDomain.CurrentDomain.FriendlyName == "ObraLio.Service.exe" || WindowsUserContext.AmIAdministrator()
                ? BackupSchedulerEngineImpl.Create(UploadAgentPath)
                : new BackupSchedulerEngineWithSDK(new NorvolorSDKCommunicator(() => Global.Account));
        }

        /// <summary>
        /// The next engine access runs DefineEngine again, so the process name and admin check are
        /// re-evaluated.
        /// </summary>
        public static void ClearEngine()
        {
            BackupSchedulerEngine = null;
        }

        public static void CreateTaskForUpdateNotifier(string principalName, bool skipIfExists)
        {
            BackupSchedulerEngine.ScheduleUpdateNotifier(principalName, skipIfExists);
        }

        public static void UnscheduleOnlineBackup(string login)
        {
            BackupSchedulerEngine.UnscheduleOnlineBackup(login);
        }

        public static void UnscheduleImageStreamBackup(string login, IReadOnlyCollection<string> exceptFolderIds = null)
        {
            BackupSchedulerEngine.UnscheduleImageStreamBackup(login, exceptFolderIds);
        }

        public static void UnscheduleBackupPolicy(string login, IReadOnlyCollection<string> exceptPoliciesIds = null)
        {
            BackupSchedulerEngine.UnscheduleBackupPolicy(login, exceptPoliciesIds);
        }

        public static void UnscheduleBaremetalBackup(string login,
            BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Full | BackupScheduleTypes.Incremental)
        {
            BackupSchedulerEngine.UnscheduleBaremetalBackup(login,
                backupScheduleTypes);
        }

        public static void UnscheduleExchangeBackup(string login,
            BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Full | BackupScheduleTypes.Incremental)
        {
            BackupSchedulerEngine.UnscheduleExchangeBackup(login,
                backupScheduleTypes);
        }

        public static void UnscheduleMSSqlBackup(string login,
            BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Full | BackupScheduleTypes.Incremental)
        {
            BackupSchedulerEngine.UnscheduleMSSqlBackup(login,
                backupScheduleTypes);
        }

        public static void RunLiveProtect(string login, string principalName, bool hideInControlPanel)
        {
            BackupSchedulerEngine.RunLiveProtect(login, principalName, hideInControlPanel);
        }

        public static void StopLiveProtect(string login = null)
        {
            BackupSchedulerEngine.StopLiveProtect(login);
        }

        public static bool ScheduleOnlineBackup(string login, TaskTimeBase taskTime,
            ScheduledTaskIdentity scheduledTaskIdentity, bool runWithHighestPrivileges = true)
        {
            return BackupSchedulerEngine.ScheduleOnlineBackup(login, taskTime, scheduledTaskIdentity,
                runWithHighestPrivileges);
        }

        public static bool ScheduleExchangeBackup(string login, TaskTimeBase taskTimeFull,
            TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            return BackupSchedulerEngine.ScheduleExchangeBackup(login, taskTimeFull, taskTimeIncremental,
                scheduledTaskIdentity);
        }

        public static bool ScheduleMsSqlBackup(string login, TaskTimeBase taskTimeFull,
            TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            return BackupSchedulerEngine.ScheduleMSSqlBackup(login, taskTimeFull, taskTimeIncremental,
                scheduledTaskIdentity);
        }

        public static bool ScheduleImageStreamBackup(string login, TaskTimeBase taskTime,
            ScheduledTaskIdentity scheduledTaskIdentity, string folderId, WindowsIdentity taskIdentity = null)
        {
            return BackupSchedulerEngine.ScheduleImageStreamBackup(login, taskTime, scheduledTaskIdentity, folderId,
                taskIdentity);
        }

        public static bool ScheduleBackupPolicy(string login, IReadOnlyCollection<TaskTimeBase> taskTimes,
            ScheduledTaskIdentity scheduledTaskIdentity, string backupPolicyId, string backupPolicyName,
            WindowsIdentity taskIdentity = null)
        {
            return BackupSchedulerEngine.ScheduleBackupPolicy(login, taskTimes, scheduledTaskIdentity, backupPolicyId,
                backupPolicyName, taskIdentity);
        }

        public static bool ScheduleBaremetalBackup(string login, TaskTimeBase taskTimeFull,
            TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            return BackupSchedulerEngine.ScheduleBaremetalBackup(login, taskTimeFull, taskTimeIncremental,
                scheduledTaskIdentity);
        }

        public static ScheduleTask LoadImageStreamTask(string login, string folderId)
        {
            return BackupSchedulerEngine.LoadImageStreamTask(login, folderId);
        }

        public static ScheduleTask LoadBackupPolicyTask(string login, string policyId)
        {
            return BackupSchedulerEngine.LoadBackupPolicyTask(login, policyId);
        }

        public static IReadOnlyCollection<ScheduleTask> LoadAllScheduleTasks()
        {
            return BackupSchedulerEngine.LoadAllScheduleTasks();
        }

        public static ScheduleFullAndIncrementalTasks LoadExchangeTasks(string login)
        {
            return BackupSchedulerEngine.LoadExchangeTasks(login);
        }

        public static ScheduleFullAndIncrementalTasks LoadMSSqlTasks(string login)
        {
            return BackupSchedulerEngine.LoadMSSqlTasks(login);
        }

        public static ScheduleFullAndIncrementalTasks LoadBaremetalTasks(string login)
        {
            return BackupSchedulerEngine.LoadBaremetalTasks(login);
        }

        public static ScheduleTask LoadOnlineBackupTask(string login)
        {
            return BackupSchedulerEngine.LoadOnlineBackupTask(login);
        }

        public static void RunOnlineBackupTask(string login)
        {
            BackupSchedulerEngine.RunOnlineBackupTask(login);
        }

        public static ScheduleTask LoadLiveProtectTask()
        {
            return BackupSchedulerEngine.LoadLiveProtectTask();
        }

        /// <summary>
        /// Returns the earliest known next run in UTC, or default(DateTime) when nothing is
        /// scheduled. For example, an incremental task at 10:00 UTC and a full task at 08:00 UTC
        /// give 08:00. backupId is only used for ImageStream.
        /// </summary>
        public static DateTime GetNextRunTime(BackupType backupType, string backupId = "")
        {
            ScheduleTask incremental = null;
            ScheduleTask full = null;
            ScheduleFullAndIncrementalTasks fullAndIncremental = null;

            var nextRun = new DateTime();

            // Any backup type not listed loads no task and so yields default(DateTime).
            switch (backupType.FinalBackupType())
            {
                case BackupType.OnlineBackup:
                    incremental = LoadOnlineBackupTask(Global.Account.Login);
                    break;
                case BackupType.ImageStream:
                    incremental = LoadImageStreamTask(Global.Account.Login, backupId);
                    break;
                case BackupType.Exchange:
                    fullAndIncremental = LoadExchangeTasks(Global.Account.Login);
                    break;
                case BackupType.MSSql:
                    fullAndIncremental = LoadMSSqlTasks(Global.Account.Login);
                    break;
                case BackupType.BareMetal:
                    fullAndIncremental = LoadBaremetalTasks(Global.Account.Login);
                    break;
            }

            // Exchange, MSSql and BareMetal have full and incremental tasks; OnlineBackup and
            // ImageStream only set incremental.
            if (fullAndIncremental != null)
            {
                incremental = fullAndIncremental.Incremental;
                full = fullAndIncremental.Full;
            }

            if (incremental != null)
            {
                nextRun = incremental.NextRunTime.ToUniversalTime();
            }

            if (full != null)
            {
                var dateTime = full.NextRunTime.ToUniversalTime();
                // A full time replaces the result only if it is set and either no incremental time
                // exists or the full time is earlier.
                if (dateTime != default(DateTime) && (nextRun == default(DateTime) || dateTime < nextRun))
                {
                    nextRun = dateTime;
                }
            }

            return nextRun;
        }

        /// <summary>
        /// Values are written into agent command lines through ToString, so renaming a member
        /// changes the argument the agent receives.
        /// </summary>
        public enum RunMode
        {
            scheduledbackup,
            liveprotect,
            exchange,
            imagestream,
            exchangeForced,
            sql,
            sqlForced,
            baremetal,
            BackupPolicy
        }

        /// <summary>
        /// Also passed to BackupSchedulerEngineImpl.Create, so the agent launched here and the
        /// direct engine use the same executable.
        /// </summary>
        private static string UploadAgentPath => Path.Combine(ApplicationSettings.ApplicationFolder,
            "sosuploadagent.exe");

        public static void StartImageStreamBackup(Account account, Guid? backupSessionId = null)
        {
            // Runs on a new foreground thread, so the caller returns at once while the process
            // stays alive until every image stream folder has been launched.
            var thread = new Thread(() =>
            {
                var i = 0;
                var svm = new ImageStreamRepository();
                foreach (var item in svm.Load(account))
                {
                    var task = BackupSchedulerEngine.LoadImageStreamTask(account.Login, item.FolderId);

                    string param1 = null;
                    if (task != null)
                    {
                        var et = task.EndTime;
                        // A missing task leaves param1 null, which formats as empty. A default
                        // EndTime also gives an empty string. Otherwise the value is "
                        // endtime=HH:mm:ss" with its own leading space.
                        param1 = et == default(DateTime) ? "" : " endtime=" + et.ToString("HH:mm:ss");
                    }

                    // Produces " backupnow <login> imagestream [ endtime=...] backupset=<folderId>
                    // [ -executor ...] [backupSessionId=...]". The run mode here comes from
                    // BackupSchedulerEngineImpl.RunMode, not the local enum.
                    var args = string.Format(" backupnow {0} {1} {2} {3}{4} {5} {6}",
                        account.Login, BackupSchedulerEngineImpl.RunMode.imagestream, param1,
                        "backupset=", item.FolderId,
                        GetProtectedExecutorCredentials(account?.Credentials?.Executor),
                        CreateBackupSessionIdArg(backupSessionId));

                    StartUploadAgent(args);

                    // Waits 5000 ms after the first launch and 500 ms after each later one,
                    // including the last. For example, three folders sleep 6 seconds in total.
                    var delay = 500;
                    if (i++ == 0)
                    {
                        delay = 5000;
                    }

                    Thread.Sleep(delay);
                }
            });
            thread.Start();
        }

        public static void StartOnlineBackup(Credentials credentials, bool ignorePolicy = false, Guid? backupSessionId = null)
        {
            var login = credentials.Login;
            // The loaded task only supplies the optional end time; no task simply means no endtime
            // argument.
            var task = BackupSchedulerEngine.LoadOnlineBackupTask(login);

            string param1 = null;
            if (task != null)
            {
                var et = task.EndTime;
                param1 = et == default(DateTime) ? "" : " endtime=" + et.ToString("HH:mm:ss");
            }

            // Empty optional parts leave runs of spaces. The ignorePolicy token is present only
            // when ignorePolicy is true.
            StartUploadAgent(" backupnow " + login + " "
                             + param1 + " " + (ignorePolicy ? "ignorePolicy" : "") + " " +
                             GetProtectedExecutorCredentials(credentials?.Executor) + " "
                             + CreateBackupSessionIdArg(backupSessionId));
        }

        public static void StartExchangeBackup(Credentials credentials, Guid? backupSessionId = null)
        {
            var login = credentials.Login;
            // The executor fragment carries its own leading space. The session id fragment does
            // not, so a space is placed before it.
            var args = string.Format(" backupnow {0} {1} {2} {3}", login, RunMode.exchangeForced,
                GetProtectedExecutorCredentials(credentials?.Executor), CreateBackupSessionIdArg(backupSessionId));

            StartUploadAgent(args);
        }

        public static void StartMsSqlBackup(Credentials credentials, Guid? backupSessionId = null)
        {
            var login = credentials.Login;
            // No space is written before {2} because the executor fragment already begins with
            // one.
            var args = string.Format(" backupnow {0} {1}{2} {3}", login, RunMode.sqlForced,
                GetProtectedExecutorCredentials(credentials?.Executor), CreateBackupSessionIdArg(backupSessionId));

            StartUploadAgent(args);
        }

        public static void StartBareMetalBackup(Credentials credentials, bool forceFullBackup, Guid? backupSessionId = null)
        {
            var login = credentials.Login;
            // forcefullbackup is sent only when a full backup is forced; otherwise that slot is
            // empty.
            var args = string.Format(" backupnow {0} {1} {2} {3} {4}", login, RunMode.baremetal,
                forceFullBackup ? "forcefullbackup" : "",
                GetProtectedExecutorCredentials(credentials?.Executor),
                CreateBackupSessionIdArg(backupSessionId));

            StartUploadAgent(args);
        }

        public static void ScheduleObraLioServiceStart()
        {
            BackupSchedulerEngine.ScheduleObraLioServiceStart();
        }

        /// <summary>
        /// Throws FileNotFoundException if the agent executable is missing, before anything is
        /// logged or started.
        /// </summary>
        private static void StartUploadAgent(string arguments)
        {
            if (!File.Exists(UploadAgentPath))
            {
                throw new FileNotFoundException(UploadAgentPath);
            }

            SysLog.Info("Start [{0}]; Arguments = [{1}].", UploadAgentPath, arguments);

            // When the setting is off, the agent is first started as a standard user. If that
            // throws, the error is logged and the code falls through to a normal Process start,
            // which runs with the caller's own token.
            if (!ApplicationSettings.RunUploadAgentWithHighestPrivileges)
            {
                try
                {
                    UserAccessControl.CreateProcessAsStandardUser(UploadAgentPath, arguments);
                    return;
                }
                catch (Exception exception)
                {
                    SysLog.Error(exception);
                }
            }

            // Disposing the Process object releases its handle only; the started agent keeps
            // running.
            using (var process = new Process
            {
                StartInfo =
                {
                    Arguments = arguments,
                    FileName = UploadAgentPath,
                }
            })
            {
                process.Start();
            }
        }

        /// <summary>
        /// Returns " -executor &lt;protected value&gt;" with a leading space, or an empty string
        /// when there is no executor, so callers can append it without checking.
        /// </summary>
        private static string GetProtectedExecutorCredentials(ExecutorCredentials executor)
        {
            return executor != null
                ? $" -executor {CredentialsHelper.Protect(executor)}"
                : string.Empty;
        }

        /// <summary>
        /// Both null and Guid.Empty give an empty string. Any other id is formatted with N, meaning
        /// 32 hex digits without hyphens, after "backupSessionId=".
        /// </summary>
        private static string CreateBackupSessionIdArg(Guid? backupSessionId)
        {
            return backupSessionId == null || backupSessionId == Guid.Empty
                ? string.Empty
                : $"backupSessionId={backupSessionId.Value:N}";
        }
    }
}
