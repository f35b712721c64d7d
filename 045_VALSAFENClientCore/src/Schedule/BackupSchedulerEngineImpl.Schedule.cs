/*
 * Creates, reads, runs and removes Windows Task Scheduler tasks that start the upload agent for
 * online, Exchange, SQL, image-stream, bare-metal and backup-policy backups, plus the Live Protect
 * and update-notifier tasks. Most creation paths build a task name and a command-line argument
 * string, then call SaveTask. SaveTask opens or creates the named task, rebuilds its triggers and
 * its single exec action, applies the logon identity and power settings, and saves it. Removal
 * goes through DeleteTask for single names or UnscheduleTasks for prefix sweeps. Loading goes
 * through LoadTaskInternal and ToScheduleTask, which reads back the end time that SaveTask
 * appended to the arguments. Each operation opens its own Scheduler in a using block, and the only
 * instance state is the upload agent path fixed at construction.
 */
using Alphaleonis.Win32.Filesystem;
using Microsoft.Win32.TaskScheduler;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Integration.Scheduler2;
using VALSAFEN.Integration.Scheduler2.Settings;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.Integration.Scheduler2.TaskTriggers;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SharedEverywhere.Exstensions;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SDK;

namespace VALSAFEN.Client.Core.Schedule
{
    #region BackupSchedulerEngineImpl

    /// <summary>
    /// Concrete scheduling engine whose only instance state is the upload agent path; the
    /// constructor is private, so instances come only from Create.
    /// </summary>
    public class BackupSchedulerEngineImpl : BackupSchedulerEngine
    {
        /// <summary>
        /// Executable placed in the exec action of every backup task (online, Exchange, SQL,
        /// image-stream, bare-metal and policy); the Live Protect and update-notifier tasks use
        /// their own executables from the application folder.
        /// </summary>
        private readonly string _uploadAgentPath;

        private BackupSchedulerEngineImpl(string uploadAgentPath)
        {
            _uploadAgentPath = uploadAgentPath;
        }

        #region Static Api

        /// <summary>
        /// Override hook: when it is set and its delegate returns non-null, Create returns that
        /// object and ignores uploadAgentPath; a null result falls back to the built-in engine.
        /// </summary>
        public static Func<BackupSchedulerEngine> CustomImplementation { get; set; }

        public static BackupSchedulerEngine Create(string uploadAgentPath)
        {
            return CustomImplementation?.Invoke() ??
                   new BackupSchedulerEngineImpl(uploadAgentPath);
        }

        /// <summary>
        /// Ensures one update-notifier task exists. With skipIfExists true, any task of that name
        /// makes this return at once. With false, it returns only when the existing task's
        /// principal display name equals principalName; otherwise the old task is deleted and a new
        /// one is saved for principalName.
        /// </summary>
        public override void ScheduleUpdateNotifier (string principalName, bool skipIfExists)
        {
            var taskName = "Online Backup Update Notifier";

            using (var scheduler = new Scheduler())
            {
                if (scheduler.ExistsTask(t => t.Name == taskName &&
                                              (skipIfExists || t.Definition?.Principal?.DisplayName == principalName)))
                {
                    return;
                }

                // Reached when the task is missing or belongs to another principal; deleting it
                // first makes SaveTask below take its create path instead of reopening and editing
                // the old definition.
                if (scheduler.ExistsTask(taskName))
                {
                    scheduler.DeleteTask(taskName);
                }
            }

            var exePath = Path.Combine(Context.I.ApplicationFolder, "SUpdateNotifier.exe");

            var startTime = DateTime.Now;

            // Fires weekly on today's weekday starting now, and also at logon through the combined
            // trigger below.
            var schedule = new TaskTimeWeekly(startTime, DateTime.Today.DayOfWeek);

            var logonTrigger = new TaskTriggerLogon();
            var trigger = new TaskTriggerMulti(schedule, logonTrigger);
            var taskIdentity = ScheduledTaskIdentity.FromPrincipalName(principalName);
            var schedulingSettings = UserSettings
                .LoadSchedulingSettings()
                .CloneData<SchedulingSettings>();
            // Wake-to-run is turned off on the settings object passed as customSchedulingSettings;
            // SaveTask also takes the start-on-AC and run-missed-tasks options from this object.
            schedulingSettings.WakePCToStartTasks = false;

            SaveTask(taskIdentity, exePath, null, taskName, taskName, trigger, Context.I.ApplicationFolder, false, customSchedulingSettings: schedulingSettings);
        }

        /// <summary>
        /// Removes the login's image-stream tasks, that is, names starting with the image-stream
        /// prefix plus the login, except those whose full names are built from exceptFolderIds.
        /// Without exceptions every matching task goes. Example: keeping folders A and B turns them
        /// into their two task names, and every other matching task is deleted.
        /// </summary>
        public override void UnscheduleImageStreamBackup(string login, IReadOnlyCollection<string> exceptFolderIds = null)
        {
            Guard.AgainstNullOrEmpty(login, nameof(login));

            var prefix = $"{ScheduledTaskNaming.ImageStreamPrefix}{login}";
            // Case-insensitive so an exception id spelled in different case still protects its
            // task; the prefix match in UnscheduleTasks uses the default StartsWith.
            var excepts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (exceptFolderIds.AnySafe())
            {
                foreach (var folderId in exceptFolderIds.Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    excepts.Add(ScheduledTaskNaming.GetImageStreamTaskName(login, folderId));
                }
            }
			UnscheduleTasks(prefix, excepts);
        }

        /// <summary>
        /// Same sweep as UnscheduleImageStreamBackup, applied to backup-policy tasks and wrapped in
        /// a logged operation whose label reads ALL only when the list of kept policy ids is null.
        /// </summary>
        public override void UnscheduleBackupPolicy(string login, IReadOnlyCollection<string> exceptPoliciesIds = null)
        {
            using (this.Operation($"{nameof(UnscheduleBackupPolicy)} {login} {(exceptPoliciesIds == null ? "ALL" : string.Join(",", exceptPoliciesIds))}"))
            {
                Guard.AgainstNullOrEmpty(login, nameof(login));

                var prefix = $"{ScheduledTaskNaming.BackupPolicyPrefix}{login}";
                var excepts = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                if (exceptPoliciesIds.AnySafe())
                {
                    foreach (var policyId in exceptPoliciesIds.Distinct(StringComparer.OrdinalIgnoreCase))
                    {
                        excepts.Add(ScheduledTaskNaming.GetBackupPolicyTaskName(login, policyId));
                    }
                }
                UnscheduleTasks(prefix, excepts);
            }
        }
    
        /// <summary>
        /// Deletes every task returned by GetTasks for the backup creator string whose name begins
        /// with prefix and is not in excepts. A failure to list the tasks is logged and ends the
        /// call. Each delete failure is logged and the loop moves on, so one bad task does not stop
        /// the rest from being removed.
        /// </summary>
        private void UnscheduleTasks(string prefix, HashSet<string> excepts)
        {
            using (var op = this.Operation())
            {
                using (var scheduler = new Scheduler())
                {
                    IEnumerable<string> names;
                    try
                    {
                        names = scheduler.GetTasks("Online Backup Scheduler")
                                         .Select(t => t.Name)
                                         .Where(taskName => taskName.StartsWith(prefix) && !excepts.Contains(taskName));
                    }
                    catch (Exception ex)
                    {
                        op.Error(ex, "Cannot retrieve tasks");
                        return;
                    }

                    foreach (var taskName in names)
                    {
                        try
                        {
                            scheduler.DeleteTask(taskName);
                        }
                        catch (System.IO.FileNotFoundException)
                        {
                            // A task that is already gone is only a warning, since the removal it
                            // asked for has happened.
                            op.Warn($"Task [{taskName}] was not found. Cannot delete task which doesn't exist.");
                            continue;
                        }
                        catch (Exception ex)
                        {
                            op.Error(ex, $"Error deleting task [{taskName}]");
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each flag set in backupScheduleTypes removes the matching bare-metal task: Full removes
        /// the full-backup name and Incremental the incremental one. DeleteTask skips missing tasks
        /// and logs errors, so an absent task does not throw.
        /// </summary>
        public override void UnscheduleBaremetalBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Both)
        {
            Guard.AgainstNullOrEmpty(login, nameof(login));
            if (backupScheduleTypes.HasFlag(BackupScheduleTypes.Full))
            {
                var taskName = ScheduledTaskNaming.GetBaremetalTaskName(login, true);
                DeleteTask(taskName);
            }
            if (backupScheduleTypes.HasFlag(BackupScheduleTypes.Incremental))
            {
                var taskName = ScheduledTaskNaming.GetBaremetalTaskName(login, false);
                DeleteTask(taskName);
            }
        }

        /// <summary>
        /// Deletes the single online-backup task, whose name is built from the application caption
        /// and the login.
        /// </summary>
        public override void UnscheduleOnlineBackup(string login)
        {
            Guard.AgainstNullOrEmpty(login, nameof(login));

            var taskName = GetOnlineBackupTaskName(login);
            DeleteTask(taskName);
        }

        /// <summary>
        /// Flag-driven removal of the Exchange full and incremental tasks, in the same form as
        /// UnscheduleBaremetalBackup.
        /// </summary>
        public override void UnscheduleExchangeBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Both)
        {
            if (backupScheduleTypes.HasFlag(BackupScheduleTypes.Full))
            {
                var taskName = ScheduledTaskNaming.GetExchangeTaskName(login, true);
                DeleteTask(taskName);
            }
            if (backupScheduleTypes.HasFlag(BackupScheduleTypes.Incremental))
            {
                var taskName = ScheduledTaskNaming.GetExchangeTaskName(login, false);
                DeleteTask(taskName);
            }
        }
        /// <summary>
        /// Same flag-driven removal for the SQL Server full and incremental tasks.
        /// </summary>
        public override void UnscheduleMSSqlBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Both)
        {
            if (backupScheduleTypes.HasFlag(BackupScheduleTypes.Full))
            {
                var taskName = ScheduledTaskNaming.GetMsSqlTaskName(login, true);
                DeleteTask(taskName);
            }
            if (backupScheduleTypes.HasFlag(BackupScheduleTypes.Incremental))
            {
                var taskName = ScheduledTaskNaming.GetMsSqlTaskName(login, false);
                DeleteTask(taskName);
            }
        }

        #endregion Schedule API
        #region LiveProtect

        #region Live Protect

        /// <summary>
        /// Makes sure the Live Protect task exists and then starts it. When
        /// CreateTaskForLiveProtect reports an already configured task, running EvriTro processes
        /// are killed before the task is run again. Any exception is logged and not rethrown.
        /// </summary>
        public override void RunLiveProtect(string login, string principalName, bool hideInControlPanel)
        {
            using (var op = this.Operation())
            {
                try
                {
                    var liveProtectExe = "EvriTro.exe";
                    var applicationCaption = ApplicationSettings.ApplicationCaptionEmbedded;
                    // The arguments are the login, a space, then the quoted caption; for example,
                    // login user1 and caption Backup give: user1 "Backup". StopLiveProtect relies
                    // on this login-plus-space prefix to match the task to a login.
                    var liveProtectArgs = login + " \"" + applicationCaption + "\"";
                    var taskCreated = CreateTaskForLiveProtect(principalName, liveProtectExe, liveProtectArgs, hideInControlPanel);

                    if (!taskCreated)
                    {
                        op.Info("EvriTro is already configured.");
                        StopAllLiveProtectProcesses();
                    }

                    using (var scheduler = new Scheduler())
                    {
                        if (scheduler.ExistsTask("Online Backup Live Protect"))
                        {
                            var task = scheduler.OpenTask("Online Backup Live Protect");
                            task.Run();
                        }
                    }
                }
                catch (Exception ex)
                {
                    op.Error(ex);
                }
            }
        }

        /// <summary>
        /// Stops and deletes the Live Protect task. With no login it acts whenever the task exists.
        /// With a login it acts only if some exec action's arguments start with that login followed
        /// by a space, ignoring case, which is the shape RunLiveProtect builds. Processes are
        /// killed before the task is stopped and deleted, and errors are logged, not thrown.
        /// </summary>
        public override void StopLiveProtect(string login = null)
        {
            using (var op = this.Operation())
            {
                try
                {
                    var taskName = "Online Backup Live Protect";
                    using (var scheduler = new Scheduler())
                    {
                        var task = scheduler.OpenTask(taskName);
                        if (task != null
                            && (string.IsNullOrEmpty(login)
                                || task.Definition.Actions.OfType<ExecAction>()
                                      .Any(item => item.Arguments.StartsWith(login + " ", StringComparison.OrdinalIgnoreCase))))
                        {
                            op.Info("Removing LiveProtectSchedule for '" + login + "'.");
                            StopAllLiveProtectProcesses();
                            task.Stop();
                            scheduler.DeleteTask(taskName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    op.Error(ex);
                }
            }
        }

        /// <summary>
        /// Kills every process named EvriTro, the executable the Live Protect task starts, and
        /// releases each Process object's handle.
        /// </summary>
        private void StopAllLiveProtectProcesses()
        {
            foreach (var process in Process.GetProcessesByName("EvriTro"))
            {
                process.Kill();
                process.Close();
            }
        }

        #endregion
        #endregion LiveProtect 
        #region Create Schedule
        /// <summary>
        /// Saves the per-login online-backup task that runs the upload agent; for login user1 the
        /// arguments are " backupnow user1 scheduledbackup". It returns SaveTask's result, so false
        /// means the task could not be obtained or saved.
        /// </summary>
        public override bool ScheduleOnlineBackup(string login, TaskTimeBase taskTime
    , ScheduledTaskIdentity scheduledTaskIdentity, bool runWithHighestPrivileges = true)
        {
            var taskArguments = " backupnow " + login + " scheduledbackup";
            var taskName = GetOnlineBackupTaskName(login);

            return SaveTask(scheduledTaskIdentity, _uploadAgentPath,
                taskArguments, taskName, "Online Backup Scheduler", taskTime, ApplicationSettings.ApplicationFolder, false, runWithHighestPrivileges);
        }
        /// <summary>
        /// Keeps the Exchange full and incremental tasks in line with the two times given: a null
        /// time deletes that task, and a non-null time saves it. It returns true only if every save
        /// it attempted succeeded.
        /// </summary>
        public override bool ScheduleExchangeBackup(string login
    , TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental
    , ScheduledTaskIdentity scheduledTaskIdentity)
        {

            // Local helper that builds the full or incremental task name and arguments; for login
            // user1 and a full backup the arguments are " backupnow user1 exchange scheduledbackup
            // forcefullbackup".
            bool ScheduleTask(TaskTimeBase taskTime, bool forceFullBackup)
            {
                var forceParameter = forceFullBackup ? "forcefullbackup" : "forceincrementalbackup";
                var taskName = ScheduledTaskNaming.GetExchangeTaskName(login, forceFullBackup);
                string taskArguments = " backupnow " + login + " exchange scheduledbackup " + forceParameter;

                return SaveTask(scheduledTaskIdentity, _uploadAgentPath,
                    taskArguments, taskName, "Online Backup Scheduler", taskTime, ApplicationSettings.ApplicationFolder, false);
            }

            var scheduled = true;
            // Example: with a full time given and a null incremental time the result is
            // Incremental, so only the incremental task is removed before the full one is saved.
            var toDelete = GetScheduleBackupTypesToDelete(taskTimeFull, taskTimeIncremental);
            if (toDelete != BackupScheduleTypes.None)
            {
                UnscheduleExchangeBackup(login, toDelete);
            }

            if (taskTimeFull != null)
            {
                scheduled = ScheduleTask(taskTimeFull, true);
            }

            if (taskTimeIncremental != null)
            {
                if (taskTimeFull != null)
                {
                    // When both times are given, the incremental trigger gets a two-minute random
                    // delay. This changes the caller's TaskTimeBase object.
                    taskTimeIncremental.RandomDelay = TimeSpan.FromMinutes(2);
                }
                // The save call comes first, so the incremental task is still saved when the full
                // save failed; the && keeps any earlier false.
                scheduled = ScheduleTask(taskTimeIncremental, false) && scheduled;
            }

            return scheduled;
        }

        /// <summary>
        /// Same flow as ScheduleExchangeBackup, for SQL Server: the arguments carry sql and the SQL
        /// task names are used.
        /// </summary>
        public override bool ScheduleMSSqlBackup(string login
    , TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental
    , ScheduledTaskIdentity scheduledTaskIdentity)
        {
            bool ScheduleTask(TaskTimeBase taskTime, bool forceFullBackup)
            {
                var forceParameter = forceFullBackup
                    ? "forcefullbackup"
                    : "forceincrementalbackup";
                var taskName = ScheduledTaskNaming.GetMsSqlTaskName(login, forceFullBackup);
                var taskArguments = " backupnow " + login + " sql scheduledbackup " +
                                    forceParameter;

                return SaveTask(scheduledTaskIdentity, _uploadAgentPath,
                    taskArguments, taskName, "Online Backup Scheduler", taskTime, ApplicationSettings.ApplicationFolder, false);
            }

            var scheduled = true;
            var toDelete = GetScheduleBackupTypesToDelete(taskTimeFull, taskTimeIncremental);
            if (toDelete != BackupScheduleTypes.None)
            {
                UnscheduleMSSqlBackup(login, toDelete);
            }

            if (taskTimeFull != null)
            {
                scheduled = ScheduleTask(taskTimeFull, true);
            }

            if (taskTimeIncremental != null)
            {
                if (taskTimeFull != null)
                {
                    taskTimeIncremental.RandomDelay = TimeSpan.FromMinutes(2);
                }
                scheduled = ScheduleTask(taskTimeIncremental, false) && scheduled;
            }

            return scheduled;
        }

        /// <summary>
        /// Saves one image-stream task per login and folder, with the folder id passed in the
        /// arguments as backupset=; for example, " backupnow user1 imagestream scheduledbackup
        /// backupset=F1".
        /// </summary>
        public override bool ScheduleImageStreamBackup(string login, TaskTimeBase taskTime, ScheduledTaskIdentity scheduledTaskIdentity, string folderId, WindowsIdentity taskIdentity = null)
        {
            string taskArguments = " backupnow " + login + " imagestream scheduledbackup"
                    + " backupset=" + folderId;

            var taskName = ScheduledTaskNaming.GetImageStreamTaskName(login, folderId);
            return SaveTask(scheduledTaskIdentity, _uploadAgentPath,
                taskArguments, taskName, "Online Backup Scheduler", taskTime, ApplicationSettings.ApplicationFolder, false);
        }

        /// <summary>
        /// Saves the policy task with one or more times, and throws on a null or empty list. A
        /// single time is used directly as the trigger. Several times are combined into a
        /// TaskTriggerMulti, which needs each item to be a TaskTriggerSingle, or the Cast throws
        /// InvalidCastException. The policy name becomes the task description.
        /// </summary>
        public override bool ScheduleBackupPolicy(string login, IReadOnlyCollection<TaskTimeBase> taskTimes, ScheduledTaskIdentity scheduledTaskIdentity, string backupPolicyId, string backupPolicyName, WindowsIdentity taskIdentity)
        {
            if (!taskTimes.AnySafe())
                throw new ArgumentException("At least one trigger required");
            
            string taskArguments = " backupnow " + login + " BackupPolicy scheduledbackup"
                                   + " backupset=" + backupPolicyId;

            var taskName = ScheduledTaskNaming.GetBackupPolicyTaskName(login, backupPolicyId);

            TaskTriggerBase schedule;
            if (taskTimes.Count == 1)
                schedule = taskTimes.First();
            else
                schedule = new TaskTriggerMulti(taskTimes.Cast<TaskTriggerSingle>().ToArray());

            return SaveTask(scheduledTaskIdentity, _uploadAgentPath,
                taskArguments, taskName, "Online Backup Scheduler", schedule, ApplicationSettings.ApplicationFolder, false,
                taskDescription: backupPolicyName);
        }

       
        /// <summary>
        /// Bare-metal variant of the full and incremental flow. Here the names are built inline:
        /// the full task is the prefix, the login and " - ForceFullBackup", and the incremental
        /// task is just the prefix and the login.
        /// </summary>
        public override bool ScheduleBaremetalBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            bool ScheduleTask(TaskTimeBase taskTime, bool forceFullBackup)
            {
                string forceParameter = null;
                string description = null;
                if (forceFullBackup)
                {
                    description = " - ForceFullBackup";
                    forceParameter = "forcefullbackup";
                }
            
                var taskName = $"{ScheduledTaskNaming.BaremetalPrefix}{login}{description}";
                // For an incremental task the force parameter is null, so the interpolation yields
                // "backupnow user1 baremetal  scheduledbackup".
                string taskArguments = $"backupnow {login} baremetal {forceParameter} scheduledbackup";

                // The positional false, false are disabled and runWithHighestPrivileges, so
                // bare-metal tasks are saved without highest privileges, unlike the other backup
                // kinds, which keep the default true.
                return SaveTask(scheduledTaskIdentity, _uploadAgentPath,
                    taskArguments, taskName, "Online Backup Scheduler", taskTime, ApplicationSettings.ApplicationFolder, false, false);

            }

            var scheduled = true;
            var toDelete = GetScheduleBackupTypesToDelete(taskTimeFull, taskTimeIncremental);
            if (toDelete != BackupScheduleTypes.None)
            {
                UnscheduleBaremetalBackup(login, toDelete);
            }

            if (taskTimeFull != null)
            {
                scheduled = ScheduleTask(taskTimeFull, true);
            }

            if (taskTimeIncremental != null)
            {
                if (taskTimeFull != null)
                {
                    taskTimeIncremental.RandomDelay = TimeSpan.FromMinutes(2);
                }
                scheduled = ScheduleTask(taskTimeIncremental, false) && scheduled;
            }

            return scheduled;
        }

        #endregion Create Schedule

        #region Load Schedule

        #region For each folders

        /// <summary>
        /// Returns null when OpenTask gives no task of that name, because ToScheduleTask maps null
        /// to null.
        /// </summary>
        public override ScheduleTask LoadImageStreamTask(string login, string folderId)
        {
            var task = LoadTaskInternal(ScheduledTaskNaming.GetImageStreamTaskName(login, folderId));
            return ToScheduleTask(task);
        }

        public override ScheduleTask LoadBackupPolicyTask(string login, string policyId)
        {
            var task = LoadTaskInternal(ScheduledTaskNaming.GetBackupPolicyTaskName(login, policyId));
            return ToScheduleTask(task);
        }

        /// <summary>
        /// ToArray runs inside the using block, so every task is converted while the Scheduler is
        /// still open rather than when a lazy sequence is enumerated after disposal.
        /// </summary>
        public override IReadOnlyCollection<ScheduleTask> LoadAllScheduleTasks()
        {
            using (var scheduler = new Scheduler())
            {
                return scheduler.GetTasks("Online Backup Scheduler").Select(ToScheduleTask).ToArray();
            }
        }

        #endregion

        #region Application Backup

        /// <summary>
        /// Either half can be null when its task cannot be opened, so callers must check Full and
        /// Incremental separately.
        /// </summary>
        public override ScheduleFullAndIncrementalTasks LoadExchangeTasks(string login)
        {
            var fullTask = ToScheduleTask(LoadTaskInternal(ScheduledTaskNaming.GetExchangeTaskName(login, true)));
            var incrementalTask = ToScheduleTask(LoadTaskInternal(ScheduledTaskNaming.GetExchangeTaskName(login, false)));
            return new ScheduleFullAndIncrementalTasks
            {
                Full = fullTask,
                Incremental = incrementalTask
            };
        }

        public override ScheduleFullAndIncrementalTasks LoadMSSqlTasks(string login)
        {
            var fullTask = ToScheduleTask(LoadTaskInternal(ScheduledTaskNaming.GetMsSqlTaskName(login, true)));
            var incrementalTask = ToScheduleTask(LoadTaskInternal(ScheduledTaskNaming.GetMsSqlTaskName(login, false)));
            return new ScheduleFullAndIncrementalTasks
            {
                Full = fullTask,
                Incremental = incrementalTask
            };
        }

        /// <summary>
        /// Looks up both tasks by the names from GetBaremetalTaskName, the same helper
        /// UnscheduleBaremetalBackup uses.
        /// </summary>
        public override ScheduleFullAndIncrementalTasks LoadBaremetalTasks(string login)
        {
            var fullTask = ToScheduleTask(LoadTaskInternal(ScheduledTaskNaming.GetBaremetalTaskName(login, true)));
            var incrementalTask = ToScheduleTask(LoadTaskInternal(ScheduledTaskNaming.GetBaremetalTaskName(login, false)));
            return new ScheduleFullAndIncrementalTasks
            {
                Full = fullTask,
                Incremental = incrementalTask
            };
        }


        #endregion

        #region Skeduler itself and live protect

        /// <summary>
        /// Delegates to the Scheduler helper of that name; SaveTask is not involved.
        /// </summary>
        public override void ScheduleObraLioServiceStart()
        {
            using (var scheduler = new Scheduler())
            {
                scheduler.CreateObraLioStartSchedule();
            }
        }
        public override ScheduleTask LoadOnlineBackupTask(string login)
        {
            var task = LoadTaskInternal(GetOnlineBackupTaskName(login));
            return ToScheduleTask(task);
        }

        /// <summary>
        /// Starts the online-backup task on demand, and does nothing when the task cannot be
        /// opened.
        /// </summary>
        public override void RunOnlineBackupTask(string login)
        {
            var task = LoadTaskInternal(GetOnlineBackupTaskName(login));
            task?.Run();
        }
        public override ScheduleTask LoadLiveProtectTask()
        {
            var task = LoadTaskInternal("Online Backup Live Protect");
            return ToScheduleTask(task);
        }

        #endregion

        #endregion Load Schedule

        #region Helper Methods

        /// <summary>
        /// Converts a scheduler task into a ScheduleTask and returns null for null input. Triggers
        /// are built with the first action's arguments as context, and triggers or actions that
        /// cannot be converted are dropped. EndTime is parsed back from the first exe action's
        /// arguments, where SaveTask appended endtime=HH:mm:ss.
        /// </summary>
        private ScheduleTask ToScheduleTask(Task task)
        {
            if (task == null)
                return null;
            var result = new ScheduleTask(task.Name);
            string firstActionArguments = task.Definition.Actions.Count > 0
                ? task.FirstAction().Arguments
                : null;
            result.Triggers = task.Definition.Triggers.Select(item=>TaskTriggerSingle.CreateTaskSchedule(item, firstActionArguments)).Where(item => item != null).ToArray();
            result.Actions = task.Definition.Actions.Select(ScheduleTaskAction.ToAction).Where(item => item != null).ToArray();
            result.LogonType = ScheduleTask.TaskLogonTypeToLogonTypes(task.Definition.Principal.LogonType);
            result.Data = task.Definition.Data;
            result.NextRunTime = task.NextRunTime;
            result.UserId = task.Definition.Principal?.UserId;
            var firstAction = result.Actions?.OfType<ScheduleTaskExeAction>().FirstOrDefault();
            string arguments = firstAction?.Arguments;
            result.EndTime = VALSAFEN.Integration.Scheduler2.Settings.SchedulingSettings.GetEndTimeFromString(arguments);
            return result;
        }

        /// <summary>
        /// Deletes a task if it exists. An empty name throws from the guard, which runs before the
        /// try, while scheduler errors are only logged.
        /// </summary>
        private void DeleteTask (string taskName)
        {
            Guard.AgainstNullOrEmpty(taskName, nameof(taskName));
            try
            {
                using (var scheduler = new Scheduler())
                {
                    if (scheduler.ExistsTask(taskName))
                    {
                        scheduler.DeleteTask(taskName);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Error deleting task [{taskName}]");
            }
        }

        /// <summary>
        /// The online-backup task name is the caption, a spaced hyphen and the login; for example,
        /// caption Backup and login user1 give "Backup - user1".
        /// </summary>
        private static string GetOnlineBackupTaskName(string login)
        {
            string ApplicationCaption = ApplicationSettings.ApplicationCaptionEmbedded;
            return ApplicationCaption + " - " + login;
        }
     
        #region LiveProtect
        /// <summary>
        /// Returns false without changes when the Live Protect task already exists with a daily
        /// trigger. Otherwise it saves the task, creating or overwriting it, and returns true.
        /// </summary>
        private bool CreateTaskForLiveProtect(string windowsUserName, string liveProtectExe, string liveProtectArgs, bool hide)
        {
            var taskName = "Online Backup Live Protect";
            using (var scheduler = new Scheduler())
            {
                var alreadyRegistered = scheduler.OpenTask(taskName);
                if (alreadyRegistered != null)
                {
                    if (alreadyRegistered.Definition.Triggers.Any(item => item.TriggerType == TaskTriggerType.Daily))
                    {
                        return false;
                    }
                }
            }

            var exePath = Path.Combine(Context.I.ApplicationFolder, liveProtectExe);
            var taskIdentity = ScheduledTaskIdentity.FromPrincipalName(windowsUserName);
            var logonTrigger = new TaskTriggerLogon();
            // Triggers: at logon, and hourly with a one-hour interval starting now.
            var schedule = new TaskTimeHourly(DateTime.Now, 1);
            var trigger = new TaskTriggerMulti(logonTrigger, schedule);
            var schedulingSettings = UserSettings.LoadSchedulingSettings().CloneData<SchedulingSettings>();
            schedulingSettings.WakePCToStartTasks = false;

            // The year-long execution limit and IgnoreNew keep a single long-running instance,
            // because the scheduler ignores a new start while one instance is running.
            SaveTask(taskIdentity, exePath, liveProtectArgs, taskName, "Live Protect Scheduler", trigger, Context.I.ApplicationFolder, false, hidden: hide
                , executionTimeLimit: TimeSpan.FromDays(365), taskInstancesPolicy: TaskInstancesPolicy.IgnoreNew
                , customSchedulingSettings: schedulingSettings);
            return true;
        }

        #endregion

        #region Base Api
        /// <summary>
        /// Marks for deletion each kind whose time is null. Both null gives Full|Incremental, only
        /// incremental null gives Incremental, and neither null gives None, which callers skip.
        /// </summary>
        private static BackupScheduleTypes GetScheduleBackupTypesToDelete(TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental)
        {
            var result = BackupScheduleTypes.None;
            if (taskTimeFull == null)
            {
                result |= BackupScheduleTypes.Full;
            }

            if (taskTimeIncremental == null)
            {
                result |= BackupScheduleTypes.Incremental;
            }

            return result;
        }

        /// <summary>
        /// Opens the named task through a short-lived Scheduler; callers treat a null result as no
        /// task.
        /// </summary>
        private Task LoadTaskInternal(string taskName)
        {
            using (var scheduler = new Scheduler())
            {
                return scheduler.OpenTask(taskName);
            }
        }

        
        /// <summary>
        /// True when the task has exactly one trigger that repeats over a one-day duration, the
        /// shape SaveTask treats as an existing hourly schedule whose timing it keeps.
        /// </summary>
        private bool IsHourlyTask(Task task)
        {
            return task.Definition.Triggers.Count == 1 && task.Definition.Triggers[0].Repetition != null && task.Definition.Triggers[0].Repetition.Duration == TimeSpan.FromDays(1);
        }
  

        /// <summary>
        /// Central create-or-update routine. It reuses the task when the name exists and creates it
        /// otherwise. It then rebuilds the triggers and the single exec action from scratch, sets
        /// the principal, power and registration settings, and saves with the identity's
        /// credentials. It returns false, with the error logged, when the task cannot be obtained
        /// or the save throws.
        /// </summary>
        private bool SaveTask(ScheduledTaskIdentity identity
            , string applicationPath, string applicationParameters, string taskName, string creator, TaskTriggerBase schedule
            , string workingDirectory, bool disabled, bool runWithHighestPrivileges = true, bool hidden = false
            , TimeSpan executionTimeLimit = default, TaskInstancesPolicy? taskInstancesPolicy = default
            , ISchedulingSettings customSchedulingSettings = null, string taskDescription = null)
        {
            Guard.AgainstNull(schedule, nameof(schedule));

            Task task;
            using (var scheduler = new Scheduler())
            {
                task = scheduler.ExistsTask(taskName)
                        ? scheduler.OpenTask(taskName)
                        : scheduler.CreateTask(taskName, runWithHighestPrivileges);
                if (task == null)
                {
                    this.Log.Info("Unable to create Scheduler Record. Error: NewTask() return null .");
                    return false;
                }
                
                DateTime? alignTo = null;
                // When an existing hourly task gets a new hourly time, the old start's phase is
                // kept. The loop steps the old start forward by the interval until it is within
                // one interval of the current time of day. Example: old start 08:00, interval 2
                // and now 14:30 go 08:00 (6.5h off), 10:00, 12:00, then 14:00 (0.5h off), where
                // the loop stops, so the trigger starts today at 14:00.
                if (IsHourlyTask(task))
                {
                    var trigger = schedule.OfType<TaskTimeHourly>().FirstOrDefault();
                    if (trigger != null)
                    {
                        var triggerStart = task.Definition.Triggers.First().StartBoundary.ToUnspecified();
                        int hourInterval = trigger.HourInterval;

                        while (Math.Abs((DateTime.Now.TimeOfDay - triggerStart.TimeOfDay).TotalHours) > hourInterval)
                        {
                            triggerStart = triggerStart.AddHours(hourInterval);
                        }
                        alignTo = DateTime.Today.Add(triggerStart.TimeOfDay);
                    }
                }

                // Old triggers are removed so the task ends up with exactly the triggers in
                // schedule.
                task.Definition.Triggers.Clear();
                DateTime endTime = DateTime.MinValue;
                foreach (var triggerBase in schedule)
                {
                    var tsch = triggerBase as TaskTimeBase;
                    if (tsch != null)
                    {
                        var trigger = tsch.GetTrigger();
                        if (triggerBase is TaskTimeHourly && alignTo != null)
                        {
                            trigger.StartBoundary = alignTo.Value;
                        }
                        // A time without its own start boundary begins now.
                        if (trigger.StartBoundary == DateTime.MinValue)
                        {
                            trigger.StartBoundary = DateTime.Now;
                        }
                        task.Definition.Triggers.Add(trigger);
                        var endTimeTemp = tsch.GetTaskEndTime();
                        // The last trigger with an end time wins, and endTime stays MinValue when
                        // no trigger has one.
                        endTime = endTimeTemp != DateTime.MinValue ? endTimeTemp.ToUnspecified() : endTime;
                    }
                    else if (triggerBase is TaskTriggerLogon)
                    {
                        // A logon trigger carries no time, so a plain LogonTrigger is added.
                        task.Definition.Triggers.Add(new LogonTrigger());
                    }
                }

                // Zero, the default, leaves the task's existing limit unchanged.
                if (executionTimeLimit != default)
                {
                    task.Definition.Settings.ExecutionTimeLimit = executionTimeLimit;
                }

                if (taskInstancesPolicy != null)
                {
                    task.Definition.Settings.MultipleInstances = taskInstancesPolicy.Value;
                }
                
                // The end time travels in the arguments; for example, 18:30 appends "
                // endtime=18:30:00", which ToScheduleTask reads back.
                if (endTime != DateTime.MinValue)
                {
                    applicationParameters += " endtime=" + endTime.ToString("HH:mm:ss");
                }

                // Actions are replaced so that the task runs exactly one program.
                task.Definition.Actions.Clear();
                var eAction = new ExecAction
                {
                    Arguments = applicationParameters,
                    Path = applicationPath,
                    WorkingDirectory = workingDirectory
                };
                task.Definition.Actions.Add(eAction);

                string userName;
                string password = null;

                // For credentials, logon is by password, and Data stores a protected string of the
                // hash code of login*password rather than the password itself. LocalSystem runs as
                // a service account; any other identity uses an interactive token for the
                // principal with no password. Data is cleared in both of those cases.
                if (identity.IdentityType == ScheledTaskIdentityType.Credentials)
                {
                    task.Definition.Principal.LogonType = TaskLogonType.Password;
                    userName = identity.Credentials.DomainAndLogin;
                    password = identity.Credentials.Password;
                    task.Definition.Data = ProtectString.Protect((identity.Credentials.DomainAndLogin + "*" + identity.Credentials.Password).GetHashCode().ToString());
                }
                else if (identity.IsLocalSystem)
                {
                    task.Definition.Principal.LogonType = TaskLogonType.ServiceAccount;
                    userName = WindowsUserContext.LocalSystemCredentials.DomainAndLogin;
                    task.Definition.Data = null;
                }
                else
                {
                    task.Definition.Principal.LogonType = TaskLogonType.InteractiveToken;
                    userName = identity.PrincipalName;
                    task.Definition.Data = null;
                }

                // This only disables; when disabled is false, an existing task keeps its current
                // enabled state.
                if (disabled)
                {
                    task.Enabled = false;
                }
                task.Definition.Settings.Hidden = hidden;

                task.Definition.RegistrationInfo.Author = creator;
                task.Definition.RegistrationInfo.Description = taskDescription;

                scheduler.UpdateTaskPrivilegies(task.Definition, runWithHighestPrivileges);

                // Power options come from customSchedulingSettings when it is given and from the
                // stored user settings otherwise; StopIfGoingOnBatteries is set to false in every
                // case.
                var settings = customSchedulingSettings ?? UserSettings.LoadSchedulingSettings();
                task.Definition.Settings.DisallowStartIfOnBatteries = settings.StartOnACPowerOnly;
                task.Definition.Settings.StopIfGoingOnBatteries = false;
                task.Definition.Settings.StartWhenAvailable = settings.RunMissedTasks;
                task.Definition.Settings.WakeToRun = settings.WakePCToStartTasks;

                try
                {
                    // password stays null for identities that are not credentials.
                    scheduler.SaveTask(task, userName, password);
                }
                catch (Exception ex)
                {
                    this.Log.Error(ex, "Unable to create or save Scheduler Record. Error: ExitCode = {0}", task.LastTaskResult);
                    return false;
                }
                return true;
            }
        }
        #endregion Base Api


        #region | Internal OLD |
        /// <summary>
        /// Deletes every task from GetTasks for the backup creator string whose name contains "
        /// BareMetal - " (a case-sensitive match), then logs each deleted name and the total count.
        /// Exceptions are not caught here.
        /// </summary>
        public void CleanupOldBaremetalTasks()
        {
            using (var op = this.Operation())
            {
                var taskNamePartToDelete = " BareMetal - ";

                using (var scheduler = new Scheduler())
                {
                    var deletedTasks = 0;
                    foreach (var task in scheduler.GetTasks("Online Backup Scheduler"))
                    {
                        if (task.Name.Contains(taskNamePartToDelete))
                        {
                            scheduler.DeleteTask(task.Name);
                            op.Info("Deleted: " + task.Name);
                            deletedTasks++;
                        }
                    }
                    op.Info(string.Format("{0} task(s) were deleted.", deletedTasks));
                }
            }
        }
        #endregion | Internal OLD|

        #endregion Helper Methods

        /// <summary>
        /// Run modes whose names match tokens used in the argument strings above, such as
        /// scheduledbackup, exchange, imagestream, sql, baremetal and BackupPolicy; liveprotect,
        /// exchangeForced and sqlForced have no such token in those strings.
        /// </summary>
        public enum RunMode
        {
            scheduledbackup = 0,
            liveprotect = 1,
            exchange = 2,
            imagestream = 3,
            exchangeForced = 4,
            sql = 5,
            sqlForced = 6,
            baremetal = 7,
            BackupPolicy = 8,
        }
    }

    #endregion
}
