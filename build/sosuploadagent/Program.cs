// The upload agent's start (sosuploadagent.exe), which the first commit names and does not hold. Its callers pass
// " backupnow <login> [run mode] [scheduledbackup] [forcefullbackup|forceincrementalbackup] [endtime=HH:mm:ss]
// [backupset=<id>] [ignorePolicy] [-executor <protected>] [backupSessionId=<N>]" (045's BackupScheduler and its
// scheduled tasks, 033's live protect, 003's ClientApi) or "\"<login>\" backupnow|scheduledbackup|pmustart" (066
// CalnoNo's TaskService). The backup they name runs for the stored account through 040's Agent in this process,
// as the service runs a queued request.
using System;
using System.Linq;
using System.Threading;
using CalnoNo.TaskSheduler;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.Service;
using Operations;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.SDK;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using SchedulingSettings = VALSAFEN.Integration.Scheduler2.Settings.SchedulingSettings;

namespace DorbeVex.ObraLio.UploadAgent
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Design.Mode = false;
            Operation.Settings = new OperationsSettingsVALSAFEN();
            Bootstrapper.SetupLogger();
            var log = Context.I.LogManager.GetLog(typeof(Program));
            log.Info("Started with [{0}]", string.Join(" ", args));

            Request request;
            try
            {
                request = ReadRequest(args);
            }
            catch (ArgumentException ex)
            {
                log.Error(ex.Message);
                return 2;
            }
            // -showui and pmustart: no code of the product gives them a task here.
            if (request == null)
            {
                log.Info("Nothing to run for [{0}]", string.Join(" ", args));
                return 0;
            }

            Bootstrapper.SetupDatabase();
            Bootstrapper.SetupWeb();
            LocalizationManager.SetAppCultureToCurrentThread();

            var account = new AccountRepository(DB.Config()).Load(request.Credo.Login);
            if (account == null)
            {
                log.Error("No stored account {0}", request.Credo.Login);
                return 3;
            }
            // Signed in as the service's SDK signs its accounts in: the account's servers, databases and Global.Account.
            var stored = account.Credentials;
            try
            {
                Global.AuthServiceFactory.Create().Auth(stored, null, null);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Sign-in of {0} failed", stored.Login);
                return 4;
            }
            request.Credo = new Credentials(request.Credo.Executor) { Login = stored.Login, Password = stored.Password, AuthToken = stored.AuthToken };

            var agent = new Agent(new CrossHostContext(new EventBus(), new CallbackManager(new SdkAuthProvider(Global.AuthServiceFactory.Create()))),
                                  new BackupPowerStatusWatcher());
            agent.Initialize();
            agent.NewBackupRequest(request);
            while (!agent.IsIdle())
                Thread.Sleep(500);
            agent.Uninitialize();
            return 0;
        }

        /// <summary>
        /// The agent's request for the arguments (login only in Credo), or null for a form that names no backup.
        /// </summary>
        public static Request ReadRequest(string[] args)
        {
            if (args.Length == 0 || args.Any(a => a.Equals("-showui", StringComparison.OrdinalIgnoreCase)))
                return null;

            var request = new Request
            {
                BackupSessionId = Guid.NewGuid(),
                StartTime = DateTime.Now,
                Type = BackupType.Online,
                CallingProcessName = "sosuploadagent"
            };
            if (args.Length > 1 && Enum.TryParse(args[1], true, out TaskService.TORNEVORunMode oldMode) && !args[0].Equals("backupnow", StringComparison.OrdinalIgnoreCase))
            {
                if (oldMode == TaskService.TORNEVORunMode.pmustart)
                    return null;
                request.Credo = new Credentials { Login = args[0] };
                if (oldMode == TaskService.TORNEVORunMode.scheduledbackup)
                    request.Type |= BackupType.Scheduled;
                return request;
            }
            if (args.Length < 2 || !args[0].Equals("backupnow", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Usage: backupnow <login> [run mode] [scheduledbackup] [endtime=HH:mm:ss] [backupset=<id>] ...");

            request.Credo = new Credentials { Login = args[1] };
            request.EndTime = SchedulingSettings.GetEndTimeFromString(string.Join(" ", args));
            bool scheduled = false;
            for (int i = 2; i < args.Length; i++)
            {
                string arg = args[i];
                if (arg.Equals(BackupScheduler.RunMode.scheduledbackup.ToString(), StringComparison.OrdinalIgnoreCase))
                    scheduled = true;
                else if (Enum.TryParse(arg, true, out BackupScheduler.RunMode mode))
                    request.Type = ToBackupType(mode);
                else if (arg.Equals("forcefullbackup", StringComparison.OrdinalIgnoreCase))
                    request.ScheduleType = ScheduleTypes.Forced;
                else if (arg.Equals("forceincrementalbackup", StringComparison.OrdinalIgnoreCase))
                    request.ScheduleType = ScheduleTypes.Incremental;
                else if (arg.StartsWith(ScheduledTaskNaming.BackupsetIdPrefix, StringComparison.OrdinalIgnoreCase))
                    request.Id = arg.Substring(ScheduledTaskNaming.BackupsetIdPrefix.Length);
                else if (arg.Equals(ScheduledTaskNaming.IgnorePolicyArg, StringComparison.OrdinalIgnoreCase))
                    request.IgnorePolicy = true;
                else if (arg.Equals("-executor", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                    request.Credo.Executor = CredentialsHelper.UnProtect(args[++i]);
                else if (arg.StartsWith("backupSessionId=", StringComparison.OrdinalIgnoreCase))
                    request.BackupSessionId = Guid.ParseExact(arg.Substring("backupSessionId=".Length), "N");
            }
            if (scheduled)
                request.Type |= BackupType.Scheduled;
            return request;
        }

        private static BackupType ToBackupType(BackupScheduler.RunMode mode)
        {
            switch (mode)
            {
                // A live-protect run is an online file backup of the live-protected part of the set.
                case BackupScheduler.RunMode.liveprotect: return BackupType.Online | BackupType.LiveProtect;
                case BackupScheduler.RunMode.exchange: return BackupType.Exchange;
                case BackupScheduler.RunMode.exchangeForced: return BackupType.Exchange_forced;
                case BackupScheduler.RunMode.imagestream: return BackupType.ImageStream;
                case BackupScheduler.RunMode.sql: return BackupType.MsSql;
                case BackupScheduler.RunMode.sqlForced: return BackupType.MsSql_forced;
                case BackupScheduler.RunMode.baremetal: return BackupType.BareMetal;
                case BackupScheduler.RunMode.BackupPolicy: return BackupType.BackupPolicy;
                default: return BackupType.Online;
            }
        }
    }
}
