/*
 * Creates, updates, deletes, loads back and runs Windows Task Scheduler tasks that start the
 * application's upload agent and helper programs for a given login. Each public Schedule method
 * builds a task name and a command line for its backup kind, then calls SaveTask. SaveTask opens
 * the task if it exists or creates it, replaces its triggers and its action, picks the logon type
 * from the identity, applies the user's scheduling settings and saves. The full/incremental kinds
 * first delete whichever of their two tasks has a null schedule. The Load methods reopen tasks by
 * the same names and turn them into ScheduleTask objects through CreateTaskFromReal, which also
 * reads back the /ENDTIME suffix that SaveTask appended. The class holds no fields, and every
 * operation opens its own Scheduler inside a using block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using JetBrains.Annotations;
using Microsoft.Win32.TaskScheduler;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Common.Tools.Tools;
using VALSAFEN.Integration.Scheduler2;
using VALSAFEN.SDK.Contracts.DataContracts.ClientSide;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.ModernUI;
using DorbeVex.Common;
using DorbeVex.Common.Scheduler;
using DorbeVex.Common.Tools;
using Trigger = DorbeVex.Common.Scheduler.TaskTriggerSingle;
using TaskTrigger = Microsoft.Win32.TaskScheduler.Trigger;

namespace DorbeVex.Client.Library.Core.TaskScheduler
{
    /// <summary>
    ///     Класс отвечает за управление запланированными задачами под MS Windows
    /// </summary>
    public class BackupSchedulerEngineImpl : BackupSchedulerEngine
    {
        #region Constructors

        /// <summary>
        ///     Создает экземпляр класса <see cref="BackupSchedulerEngineImpl" />.
        /// </summary>
        public BackupSchedulerEngineImpl()
        {
        }

        #endregion

        #region Public Methods and Operators

        #region Implementation of BackupSchedulerEngine

        /// <summary>
        /// Keeps exactly one update-notifier task per principal. If a task with the application
        /// name already belongs to this principal, nothing changes. If a task with that name
        /// belongs to someone else, it is deleted and recreated for the given principal.
        /// </summary>
        public override void ScheduleUpdateNotifier(string principalName)
        {
            // Matches a task only when both the name and the principal display name are equal.
            // Both null-conditionals make a task with no definition or principal count as a
            // non-match.
            bool CheckPrincipalname(Task t) => t.Name == AppName && t.Definition?.Principal?.DisplayName == principalName;
            string appName = AppName;
            using (var sch = new Scheduler())
            {
                // Nothing is rewritten when a matching task exists, so its schedule and start time
                // stay as they were.
                var exists = sch.ExistsTask(CheckPrincipalname);
                if (exists)
                {
                    return;
                }

                // A same-named task that failed the principal check belongs to another principal.
                // It has to go before SaveTask runs, because SaveTask would otherwise reopen it
                // and keep its identity settings.
                if (sch.ExistsTask(appName))
                {
                    sch.DeleteTask(appName);
                }
            }

            var executablepath = Alphaleonis.Win32.Filesystem.Path.Combine(Context.I.ApplicationFolder, "updatenotifier.exe");

            // The weekly trigger starts now and fires on today's weekday. The logon trigger is
            // added next to it, so the notifier runs weekly and also at every logon.
            var trigger_daily = new TaskTimeWeekly(DateTime.Now, DateTime.Today.DayOfWeek);
            var triggerLogon = new TaskTriggerLogon();
            var trigger = new TaskTriggerMulti(trigger_daily, triggerLogon);
            var identity = ScheduledTaskIdentity.FromPrincipalName(principalName);
            // Saves the task with no command-line arguments and with principalName as the author.
            // The task stays enabled, runs with highest privileges and is not hidden.
            SaveTask(identity, executablepath, null, appName, principalName, trigger, Context.I.ApplicationFolder, false, true, false);
        }

        /// <summary>
        /// Deletes every image-stream task in the upload agent's task folder whose name starts with
        /// the prefix plus the login. Tasks built for the folder IDs in exceptFolderIds are kept.
        /// </summary>
        public override void UnscheduleImageStreamBackup(string login, IReadOnlyCollection<string> exceptFolderIds = null)
        {
            Guard.AgainstNullOrEmpty(login, nameof(login));
            string backupTaskName = ScheduledTaskNaming.ImageStreamPrefix + login;

            // The set ignores case, so a folder ID given as "A" also spares a task whose name
            // differs only in letter case.
            var exceptTasks = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (exceptFolderIds.AnySafe())
            {
                // Duplicate folder IDs, such as "A" and "a", are collapsed before their task names
                // are built.
                var distinctedFolderIds = exceptFolderIds.Distinct(StringComparer.OrdinalIgnoreCase);
                foreach (string except in distinctedFolderIds)
                {
                    exceptTasks.Add(ScheduledTaskNaming.GetImageStreamTaskName(login, except));
                }
            }

            using (var scheduler = new Scheduler())
            {
                IEnumerable<string> tasksToDelete;
                try
                {
                    List<Task> existmgTasksByUplodAgent = scheduler.GetTasks(ScheduledTaskNaming.DestinationPath);
                    // The Select/Where chain is deferred. It runs only when the foreach below
                    // enumerates it, by which time the exception set is complete.
                    tasksToDelete = existmgTasksByUplodAgent
                        .Select(q => q.Name)
                        .Where(q => q.StartsWith(backupTaskName) && !exceptTasks.Contains(q));
                }
                catch (Exception exception)
                {
                    // If the folder cannot be listed, the method logs the error and returns
                    // without deleting anything.
                    Log.Error(exception, "Не удалось получить все задачи в подкаталоге");
                    return;
                }

                foreach (string taskName in tasksToDelete)
                {
                    try
                    {
                        scheduler.DeleteTask(taskName);
                    }
                    catch (FileNotFoundException)
                    {
                        // A task that disappeared between listing and deletion is only logged as a
                        // warning.
                        Log.Warn("Задачи не существует '{0}'", taskName);
                        continue;
                    }
                    catch (Exception exception)
                    {
                        // Any other failure is logged, and the loop goes on with the remaining
                        // tasks.
                        Log.Error(exception, "При удалении задачи " + taskName + " произошла ошибка");
                    }
                }
            }
        }

        /// <summary>
        /// In these unschedule methods the Auto flag selects the full task (the name built with
        /// true) and the Manual flag selects the other task. By default both flags are set, so both
        /// tasks are removed.
        /// </summary>
        public override void UnscheduleBaremetalBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Auto | BackupScheduleTypes.Manual)
        {
            Guard.AgainstNullOrEmpty(login, nameof(login));
            if ((backupScheduleTypes & BackupScheduleTypes.Auto) == BackupScheduleTypes.Auto)
            {
                UnscheduleTaskIfExist(ScheduledTaskNaming.GetBaremetalTaskName(login, true));
            }
            if ((backupScheduleTypes & BackupScheduleTypes.Manual) == BackupScheduleTypes.Manual)
            {
                UnscheduleTaskIfExist(ScheduledTaskNaming.GetBaremetalTaskName(login, false));
            }
        }

        /// <summary>
        ///     Отменяет планирование онлайн-резервного копирования для указанного логина
        /// </summary>
        public override void UnscheduleOnlineBackup(string login)
        {
            // The name must match GetTaskName as used by ScheduleOnlineBackup, otherwise the task
            // would not be found.
            Guard.AgainstNullOrEmpty(login, nameof(login));
            string taskName = GetTaskName(login);
            UnscheduleTaskIfExist(taskName);
        }

        public override void UnscheduleLiveProtect()
        {
            UnscheduleTaskIfExist(ScheduledTaskNaming.LiveProtectTaskName);
        }

        /// <summary>
        /// Uses the same flag-to-task mapping as UnscheduleBaremetalBackup, applied to the Exchange
        /// task names.
        /// </summary>
        public override void UnscheduleExchangeBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Auto | BackupScheduleTypes.Manual)
        {
            if ((backupScheduleTypes & BackupScheduleTypes.Auto) == BackupScheduleTypes.Auto)
            {
                UnscheduleTaskIfExist(ScheduledTaskNaming.GetExchangeTaskName(login, true));
            }
            if ((backupScheduleTypes & BackupScheduleTypes.Manual) == BackupScheduleTypes.Manual)
            {
                UnscheduleTaskIfExist(ScheduledTaskNaming.GetExchangeTaskName(login, false));
            }
        }

        public override void UnscheduleMSSqlBackup(string login, BackupScheduleTypes backupScheduleTypes = BackupScheduleTypes.Auto | BackupScheduleTypes.Manual)
        {
            if ((backupScheduleTypes & BackupScheduleTypes.Auto) == BackupScheduleTypes.Auto)
            {
                UnscheduleTaskIfExist(ScheduledTaskNaming.GetMsSqlTaskName(login, true));
            }
            if ((backupScheduleTypes & BackupScheduleTypes.Manual) == BackupScheduleTypes.Manual)
            {
                UnscheduleTaskIfExist(ScheduledTaskNaming.GetMsSqlTaskName(login, false));
            }
        }


        /// <summary>
        /// Registers the LiveProtect task through SaveLiveProtectTask, then starts it at once if it
        /// exists. Any exception is logged and swallowed.
        /// </summary>
        public override void RunLiveProtect(string login, string principalName, bool hideInControlPanel)
        {
            try
            {
                // For example, login "bob" gives "bob /RunAsUser /InvisibleStart
                // /Caption=<caption> /Console". The login comes first as a bare argument.
                string arguments = login + " /RunAsUser /InvisibleStart /Caption=" + ApplicationSettings.ApplicationCaptionEmbedded + " /Console";


                // A false result means an existing LiveProtect task already had a logon trigger,
                // so it was left unsaved.
                bool alreadyScheduledExchangeProtect = SaveLiveProtectTask(principalName, ScheduledTaskNaming.LiveProtectExe, arguments, hideInControlPanel);
                if (!alreadyScheduledExchangeProtect)
                {
                    Log.Info("LiveProtect не был запланирован ранее. Выполняем принудительное завершение существующих процессов.");
                    // Looks up running processes by name only in that false case.
                    Process[] alreadyRunningProcesses = Process.GetProcessesByName(ScheduledTaskNaming.LiveProtectProcess);
                    if (alreadyRunningProcesses.Length > 0)
                    {
                        foreach (Process process in alreadyRunningProcesses)
                        {
                            // The Process objects are only disposed here. When at least one was
                            // found, the method returns without starting the task.
                            process.Dispose();
                        }

                        return;
                    }
                }

                using (var scheduler = new Scheduler())
                {
                    // The task is run only if it exists, so a failed save in SaveTask does not
                    // lead to an exception from OpenTask here.
                    if (scheduler.ExistsTask(ScheduledTaskNaming.LiveProtectTaskName))
                    {
                        Task task = scheduler.OpenTask(ScheduledTaskNaming.LiveProtectTaskName);
                        task.Run();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so callers see no failure from this method.
                Log.Error(ex, ExceptionMessageText.TaskSchedulerEngine_ScheduleExchangeProtect_Exception);
            }
        }


        /// <summary>
        /// Schedules the per-login online backup. runWithHighestPrivileges is passed through to
        /// task creation and to the privilege update in SaveTask.
        /// </summary>
        public override bool ScheduleOnlineBackup(string login, TaskTimeBase taskTime, ScheduledTaskIdentity scheduledTaskIdentity, bool runWithHighestPrivileges = true)
        {
            // For login "bob" the arguments start with "/BACKUP:SCHEDULE:/LOGIN:bob/", followed by
            // the system view-mode value.
            string arguments = "/BACKUP:SCHEDULE:/LOGIN:" + login + "/" + ApplicationSettings.ViewModeSystem;
            string taskName = GetTaskName(login);
            // DestinationPath lands in SaveTask's principalName parameter, which SaveTask writes
            // only as the registration author.
            return SaveTask(scheduledTaskIdentity, BackupScheduler.UploadAgentPath, arguments, taskName, ScheduledTaskNaming.DestinationPath, taskTime, ApplicationSettings.ApplicationFolder, false, runWithHighestPrivileges, false);
        }

        /// <summary>
        /// Schedules the Exchange full and incremental tasks. A null schedule means that kind
        /// should not exist, so it is removed first. When both schedules are null, both tasks are
        /// deleted and true is returned.
        /// </summary>
        public override bool ScheduleExchangeBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            bool result = true;

            // снимаем с планирования задачи, для которых не задано расписание
            var unscheduleTaskType = GetNeedUnscheduledTaskByCurrentTasks(taskTimeFull, taskTimeIncremental);
            // For example, taskTimeFull set and taskTimeIncremental null gives Manual, so only the
            // incremental task is deleted.
            if (unscheduleTaskType != BackupScheduleTypes.Undefined)
            {
                UnscheduleExchangeBackup(login, unscheduleTaskType);
            }

            if (taskTimeFull != null)
            {
                result = ScheduleExchangeTaskimpl(login, scheduledTaskIdentity, taskTimeFull, true);
            }

            if (taskTimeIncremental != null)
            {
                if (taskTimeFull != null)
                {
                    // When both kinds are scheduled, this sets a two-minute RandomDelay on the
                    // caller's incremental schedule object. It is not a copy.
                    taskTimeIncremental.RandomDelay = TimeSpan.FromMinutes(2);
                }

                // The save is placed before "&& result" so that a failed full save does not
                // short-circuit the incremental save. The result is true only if every attempted
                // save succeeded.
                result = ScheduleExchangeTaskimpl(login, scheduledTaskIdentity, taskTimeIncremental, false) && result;
            }

            return result;
        }

        /// <summary>
        /// Follows the same remove-then-save sequence as ScheduleExchangeBackup, using the MS SQL
        /// task names and arguments.
        /// </summary>
        public override bool ScheduleMSSqlBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            bool result = true;

            // снимаем с планирования задачи, для которых не задано расписание
            var unscheduleTaskType = GetNeedUnscheduledTaskByCurrentTasks(taskTimeFull, taskTimeIncremental);
            if (unscheduleTaskType != BackupScheduleTypes.Undefined)
            {
                UnscheduleMSSqlBackup(login, unscheduleTaskType);
            }

            if (taskTimeFull != null)
            {
                result = ScheduleMsSqlTaskImpl(login, scheduledTaskIdentity, taskTimeFull, true);
            }

            if (taskTimeIncremental != null)
            {
                if (taskTimeFull != null)
                {
                    taskTimeIncremental.RandomDelay = TimeSpan.FromMinutes(2);
                }

                result = ScheduleMsSqlTaskImpl(login, scheduledTaskIdentity, taskTimeIncremental, false) && result;
            }

            return result;
        }

        /// <summary>
        /// Each folder gets its own task, named from the login and the folder ID. SaveTask's
        /// defaults apply: enabled, highest privileges, not hidden.
        /// </summary>
        public override bool ScheduleImageStreamBackup(string login, TaskTimeBase taskTime, ScheduledTaskIdentity scheduledTaskIdentity, string folderId, WindowsIdentity taskIdentity = null)
        {
            string arguments = "/BACKUP:SCHEDULE:/LOGIN:" + login + "/IMAGE-STREAM/IMAGE-STREAM-FOLDER-ID:" + folderId;
            string taskName = ScheduledTaskNaming.GetImageStreamTaskName(login, folderId);
            return SaveTask(scheduledTaskIdentity, BackupScheduler.UploadAgentPath, arguments, taskName, ScheduledTaskNaming.DestinationPath, taskTime, ApplicationSettings.ApplicationFolder);
        }

        /// <summary>
        /// Follows the same remove-then-save sequence as ScheduleExchangeBackup. Here the "full"
        /// schedule goes to the bare-metal-only task.
        /// </summary>
        public override bool ScheduleBaremetalBackup(string login, TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental, ScheduledTaskIdentity scheduledTaskIdentity)
        {
            bool result = true;

            // снимаем с планирования задачи, для которых не задано расписание
            var unscheduleTaskType = GetNeedUnscheduledTaskByCurrentTasks(taskTimeFull, taskTimeIncremental);
            if (unscheduleTaskType != BackupScheduleTypes.Undefined)
            {
                UnscheduleBaremetalBackup(login, unscheduleTaskType);
            }

            if (taskTimeFull != null)
            {
                result = ScheduleBaremetalTaskImpl(login, scheduledTaskIdentity, taskTimeFull, true);
            }

            if (taskTimeIncremental != null)
            {
                if (taskTimeFull != null)
                {
                    taskTimeIncremental.RandomDelay = TimeSpan.FromMinutes(2);
                }

                result = ScheduleBaremetalTaskImpl(login, scheduledTaskIdentity, taskTimeIncremental, false) && result;
            }

            return result;
        }

        /// <summary>
        /// Returns null when no task exists for this login and folder.
        /// </summary>
        public override ScheduleTask LoadImageStreamTask(string login, string folderId)
        {
            string taskName = ScheduledTaskNaming.GetImageStreamTaskName(login, folderId);
            Task task = OpenTask(taskName);
            return CreateTaskFromReal(task);
        }

        /// <summary>
        /// Each half is loaded on its own, so Full or Incremental can be null when only one task
        /// exists.
        /// </summary>
        public override ScheduleFullAndIncrementalTasks LoadExchangeTasks(string login)
        {
            string taskName;
            taskName = ScheduledTaskNaming.GetExchangeTaskName(login, true);
            ScheduleTask taskFull = CreateTaskFromReal(OpenTask(taskName));
            taskName = ScheduledTaskNaming.GetExchangeTaskName(login, false);
            ScheduleTask taskIncremental = CreateTaskFromReal(OpenTask(taskName));
            return new ScheduleFullAndIncrementalTasks() { Full = taskFull, Incremental = taskIncremental };
        }

        public override ScheduleFullAndIncrementalTasks LoadMSSqlTasks(string login)
        {
            ScheduleTask taskFull = CreateTaskFromReal(OpenTask(ScheduledTaskNaming.GetMsSqlTaskName(login, true)));
            ScheduleTask taskIncremental = CreateTaskFromReal(OpenTask(ScheduledTaskNaming.GetMsSqlTaskName(login, false)));
            return new ScheduleFullAndIncrementalTasks() { Full = taskFull, Incremental = taskIncremental };
        }

        public override ScheduleFullAndIncrementalTasks LoadBaremetalTasks(string login)
        {
            ScheduleTask taskFull = CreateTaskFromReal(OpenTask(ScheduledTaskNaming.GetBaremetalTaskName(login, true)));
            ScheduleTask taskIncremental = CreateTaskFromReal(OpenTask(ScheduledTaskNaming.GetBaremetalTaskName(login, false)));
            return new ScheduleFullAndIncrementalTasks() { Full = taskFull, Incremental = taskIncremental };
        }

        /// <summary>
        /// Delegates entirely to the Scheduler helper. The scheduler is disposed right after the
        /// call.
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
            string taskName = GetTaskName(login);
            Task task = OpenTask(taskName);
            return CreateTaskFromReal(task);
        }

        /// <summary>
        /// When no task exists, OpenTask returns null and the null-conditional call skips the run
        /// without throwing.
        /// </summary>
        public override void RunOnlineBackupTask([NotNull] string login)
        {
            string taskName = GetTaskName(login);
            Task task = OpenTask(taskName);
            task?.Run();
        }

        #endregion

        /// <summary>
        /// Returns null when the LiveProtect task has not been registered.
        /// </summary>
        public override ScheduleTask LoadLiveProtectTask()
        {
            Task task = OpenTask(ScheduledTaskNaming.LiveProtectTaskName);
            return CreateTaskFromReal(task);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Converts a Task Scheduler task into a ScheduleTask and passes null through unchanged.
        /// Triggers and actions that their converters cannot map are dropped instead of failing the
        /// whole load.
        /// </summary>
        [CanBeNull]
        private ScheduleTask CreateTaskFromReal([CanBeNull] Task task)
        {
            if (task == null)
            {
                return null;
            }

            var result = new ScheduleTask(task.Name);
            // Reads the first action's arguments only when at least one action exists. Each
            // trigger converter then receives this string as context.
            string argumentOfFirstAction = task.Definition.Actions.Count > 0 ? ActionUtility.FirstAction(task).Arguments : null;
            result.Triggers = task.Definition.Triggers.Select(m => Trigger.CreateTaskSchedule(m, argumentOfFirstAction)).Where(b => b != null).ToArray();
            result.Actions = task.Definition.Actions.Select(ScheduleTaskAction.ToAction).Where(b => b != null).ToArray();
            // Converts the scheduler's logon type into the application's logon-type value.
            result.LogonType = ScheduleTask.TaskLogonTypeToLogonTypes(task.Definition.Principal.LogonType);
            result.Data = task.Definition.Data;
            result.NextRunTime = task.NextRunTime;
            result.UserId = task.Definition.Principal?.UserId;
            // The end time is parsed from the first executable action's arguments. This is where
            // the "/ENDTIME:" suffix appended by SaveTask is read back.
            string arguments = result.Actions?.OfType<ScheduleTaskExeAction>().FirstOrDefault()?.Arguments;
            result.EndTime = ApplicationSettings.GetEndTimeFromString(arguments);
            return result;
        }

        /// <summary>
        /// Deletes a task by name if it exists. Any failure, including a missing name caught by the
        /// guard before the try, is handled separately: errors inside the try are logged and not
        /// rethrown.
        /// </summary>
        private void UnscheduleTaskIfExist(string taskName)
        {
            Guard.AgainstNullOrEmpty(taskName, nameof(taskName));
            try
            {
                using (var schedulers = new Scheduler())
                {
                    if (schedulers.ExistsTask(taskName))
                    {
                        schedulers.DeleteTask(taskName);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "При удалении задачи " + taskName + " произошла ошибка");
            }
        }

        private static string GetTaskName(string login)
        {
            // For example, login "bob" gives "<caption> - bob". Both scheduling and lookup of the
            // online backup task use this name.
            return ApplicationSettings.ApplicationCaptionEmbedded + " - " + login;
        }

        /// <summary>
        ///     Планирование запуска LiveProtect Task
        /// </summary>
        /// <param name="principalName">Имя пользователя под которым запускать задачу</param>
        /// <param name="pathToApp">Путь к запускаемой программе</param>
        /// <param name="arguments">Аргументы с которыми запускается программа</param>
        /// <returns>Признак наличия задачи</returns>
        private bool SaveLiveProtectTask(string principalName, string pathToApp, string arguments, bool hideInControlPanel)
        {
            // The LiveProtect task name is passed to SaveTask both as the task name and as the
            // author.
            string taskname = ScheduledTaskNaming.LiveProtectTaskName;

            using (var scheduler = new Scheduler())
            {
                Task task = scheduler.OpenTask(taskname);
                if (task != null)
                {
                    // An existing task that already has a logon trigger is kept as it is, and
                    // false is returned without saving.
                    if (task.Definition.Triggers.Any(q => q.TriggerType == TaskTriggerType.Logon))
                    {
                        Log.Info("Запуск ExchangeProtect при входе пользователя не регистрируем, для того чтобы do-not-disturb была обнаружена и не запускалась программа без user-input-а.");
                        return false;
                    }
                }
            }

            string executablepath = Alphaleonis.Win32.Filesystem.Path.Combine(Context.I.ApplicationFolder, pathToApp);
            var identity = ScheduledTaskIdentity.FromPrincipalName(principalName);
            var triggerLogon = new TaskTriggerLogon();
            // The task combines a logon trigger with an hourly trigger that starts now with a
            // one-hour interval.
            var trigger_every1hours = new TaskTimeHourly(DateTime.Now, 1);
            var trigger = new TaskTriggerMulti(triggerLogon, trigger_every1hours);
            // The execution time limit is set to 365 days. IgnoreNew means a trigger firing while
            // an instance is still running starts no second instance.
            SaveTask(identity, executablepath, arguments, taskname, taskname, trigger, Context.I.ApplicationFolder, false, true, hideInControlPanel, TimeSpan.FromDays(365), TaskInstancesPolicy.IgnoreNew);
            return true;
        }

        /// <summary>
        ///     Определяет, какие задачи нужно снять с планирования, так как для них не задано расписание
        /// </summary>
        private static BackupScheduleTypes GetNeedUnscheduledTaskByCurrentTasks(TaskTimeBase taskTimeFull, TaskTimeBase taskTimeIncremental)
        {
            // Maps a null full schedule to Auto and a null incremental schedule to Manual. For
            // example, both null gives Auto|Manual, and both set gives Undefined, meaning nothing
            // to remove.
            var unscheduleTaskType = BackupScheduleTypes.Undefined;
            if (taskTimeFull == null)
            {
                unscheduleTaskType |= BackupScheduleTypes.Auto;
            }
            if (taskTimeIncremental == null)
            {
                unscheduleTaskType |= BackupScheduleTypes.Manual;
            }
            return unscheduleTaskType;
        }

        /// <summary>
        /// Returns whatever Scheduler.OpenTask yields. Callers treat null as "task does not exist".
        /// </summary>
        [CanBeNull]
        private Task OpenTask(string taskNameFull)
        {
            using (var scheduler = new Scheduler())
            {
                Task task = scheduler.OpenTask(taskNameFull);

                return task;
            }
        }

        /// <summary>
        ///     Проверямем, является ли это перепланированной задачей на каждый час.
        /// </summary>
        private bool IsRescheduledTask(Task task)
        {
            // Recognises a task with exactly one trigger that repeats over a one-day duration.
            // SaveTask uses this to keep such a task's hourly start time.
            return task.Definition.Triggers.Count == 1 && task.Definition.Triggers[0].Repetition != null && task.Definition.Triggers[0].Repetition.Duration == TimeSpan.FromDays(1);
        }

        /// <summary>
        ///     Сохраняем задачу
        /// </summary>
        /// <param name="scheduledTaskIdentity">Данные для запуска задачи.</param>
        /// <param name="pathToApp">Путь к запускаемой программе</param>
        /// <param name="arguments">Аргументы с которыми запускается программа</param>
        /// <param name="taskName">Имя задачи в планировщике</param>
        /// <param name="principalName">Владелец задачи</param>
        /// <param name="trigger">Расписание исполнения задачи</param>
        /// <param name="disableTask">Отключить задачу после сохранения</param>
        /// <param name="hideInControlPanel">Скрыть задачу в планировщике</param>
        private bool SaveTask(ScheduledTaskIdentity scheduledTaskIdentity, string pathToApp, string arguments, string taskName, string principalName, TaskTriggerBase trigger,
            string workingDirectory, bool disableTask = false, bool runWithHighestPrivileges = true, bool hideInControlPanel = false, 
            TimeSpan repeatPeriod = default(TimeSpan), TaskInstancesPolicy? taskInstancesPolicy = null)
        {
            // Creates or updates the named task and returns false if it cannot be opened, created
            // or saved. Because an existing task is modified in place, its triggers, actions and
            // Data are all overwritten so that no earlier settings survive.
            using (var scheduler = new Scheduler())
            {
                // runWithHighestPrivileges affects creation only here. An existing task gets its
                // privileges updated further down.
                Task task = scheduler.ExistsTask(taskName) ? scheduler.OpenTask(taskName) : scheduler.CreateTask(taskName, runWithHighestPrivileges);
                if (task == null)
                {
                    Log.Info("Невозможно создать или открыть задачу");
                    return false;
                }

                DateTime? startTime = null;
                // For a repeating task that is being rescheduled, this finds the slot within the
                // hourly interval that lies closest to the current time of day. The new hourly
                // trigger starts there instead of at its own start.
                if (IsRescheduledTask(task))
                {
                    var usedHourTrigger = trigger.OfType<TaskTimeHourly>().FirstOrDefault();
                    if (usedHourTrigger != null)
                    {
                        DateTime time = task.Definition.Triggers.First().StartBoundary.ToUnspecified();
                        var span = usedHourTrigger.HourInterval;
                        while (true)
                        {
                            DateTime datenow = DateTime.Now;
                            // Only times of day are compared. For example, an old start of 08:30,
                            // an interval of 4 and a current time of 15:00 give 6.5 h, so the time
                            // moves to 12:30. That gives 2.5 h, which is within 4, so the start
                            // becomes today at 12:30.
                            var difference = datenow.TimeOfDay - time.TimeOfDay;
                            var totalHours = Math.Abs(difference.TotalHours);
                            if (totalHours <= span)
                            {
                                datenow = DateTime.Today;
                                startTime = datenow.Add(time.TimeOfDay);
                                break;
                            }
                            time = time.AddHours(span);
                        }
                    }
                }

                // Old triggers are cleared, so the saved task carries only the triggers passed in.
                task.Definition.Triggers.Clear();

                DateTime earliestDateTime = DateTime.MinValue;
                // Only time-based triggers and logon triggers are added. Any other
                // TaskTriggerSingle kind is skipped.
                foreach (Trigger trigg in trigger)
                {
                    if (trigg is TaskTimeBase taskTime)
                    {
                        TaskTrigger subtrigger = taskTime.GetTrigger();
                        if (trigg is TaskTimeHourly && startTime.HasValue)
                        {
                            // The hourly trigger takes the start time computed above, so a
                            // rescheduled task keeps its hourly rhythm.
                            subtrigger.StartBoundary = startTime.Value;
                        }
                        task.Definition.Triggers.Add(subtrigger);
                        DateTime taskTimeEndTime = taskTime.GetTaskEndTime();
                        // A trigger whose end time is MinValue leaves the value as it was. After
                        // the loop it holds the end time of the last time trigger that has one.
                        earliestDateTime = taskTimeEndTime != DateTime.MinValue ? taskTimeEndTime.ToUnspecified() : earliestDateTime;
                    }
                    else if (trigg is TaskTriggerLogon)
                    {
                        task.Definition.Triggers.Add(new LogonTrigger());
                    }
                }

                // The default zero leaves the task's existing execution time limit unchanged.
                if (repeatPeriod != TimeSpan.Zero)
                {
                    task.Definition.Settings.ExecutionTimeLimit = repeatPeriod;
                }
                // new instances policy
                if (taskInstancesPolicy.HasValue)
                {
                    task.Definition.Settings.MultipleInstances = taskInstancesPolicy.Value;
                }

                if (earliestDateTime != DateTime.MinValue)
                {
                    // The end time is appended in the current culture's long-time format.
                    // CreateTaskFromReal later parses this suffix back from the arguments.
                    arguments = $"{arguments}/ENDTIME:{earliestDateTime:T}";
                }

                // Exactly one executable action remains, so the first-action lookups in
                // CreateTaskFromReal find this one.
                task.Definition.Actions.Clear();
                var action = new ExecAction
                {
                    Arguments = arguments,
                    Path = pathToApp,
                    WorkingDirectory = workingDirectory
                };

                task.Definition.Actions.Add(action);

                string network;
                string password = null;

                // Credential identities save with a password logon using the domain and login. The
                // other branches pass no password to SaveTask.
                if (scheduledTaskIdentity.IdentityType == ScheledTaskIdentityType.Credentials)
                {
                    task.Definition.Principal.LogonType = TaskLogonType.Password;
                    network = scheduledTaskIdentity.Credentials.DomainAndLogin;
                    password = scheduledTaskIdentity.Credentials.Password;
                    // Data stores the string hash code of "login||password" passed through
                    // ProtectString.Protect, not the password itself.
                    task.Definition.Data = ProtectString.Protect((scheduledTaskIdentity.Credentials.DomainAndLogin + "||" + scheduledTaskIdentity.Credentials.Password).GetHashCode().ToString());
                }
                else if (scheduledTaskIdentity.IsLocalSystem)
                {
                    // Local system identities run as a service account. Data is cleared so that a
                    // value left from an earlier credentials save does not remain.
                    task.Definition.Principal.LogonType = TaskLogonType.ServiceAccount;
                    network = WindowsUserContext.LocalSystemCredentials.DomainAndLogin;
                    task.Definition.Data = null;
                }
                else
                {
                    // All other identities run with an interactive token under the principal name.
                    // Data is cleared here as well.
                    task.Definition.Principal.LogonType = TaskLogonType.InteractiveToken;
                    network = scheduledTaskIdentity.PrincipalName;
                    task.Definition.Data = null;
                }

                if (disableTask)
                {
                    task.Enabled = false;
                }

                // Hidden is assigned on every save, so an earlier hidden flag is reset when false
                // is passed.
                task.Definition.Settings.Hidden = hideInControlPanel;

                // The author is whatever the caller passed as principalName. For backup tasks that
                // is the task folder path.
                task.Definition.RegistrationInfo.Author = principalName;

                // Privileges are applied to the definition as well, because an existing task was
                // opened without the creation-time privilege flag.
                scheduler.UpdateTaskPrivilegies(task.Definition, runWithHighestPrivileges);

                // Battery start, missed-run catch-up and wake-to-run follow the user's saved
                // scheduling settings. Stopping on battery is always switched off.
                var schedulingSettings = UserSettings.LoadSchedulingSettings();
                task.Definition.Settings.DisallowStartIfOnBatteries = schedulingSettings.StartOnACPowerOnly;
                task.Definition.Settings.StopIfGoingOnBatteries = false;
                task.Definition.Settings.StartWhenAvailable = schedulingSettings.RunMissedTasks;
                task.Definition.Settings.WakeToRun = schedulingSettings.WakePCToStartTasks;

                try
                {
                    scheduler.SaveTask(task, network, password);
                }
                catch (Exception exception)
                {
                    // The task's last run result is written to the log next to the exception.
                    Log.Error(exception, ExceptionMessageText.TaskSchedulerEngine_ScheduleBackup_Exception, task.LastTaskResult);
                    return false;
                }

                // Returns false when saving throws; the error is also logged.
                return true;
            }
        }

        /// <summary>
        /// Deletes every task in the upload agent's folder whose name contains the pattern below,
        /// and reports each deletion and the final count through the operation log.
        /// </summary>
        public void CleanupOldBaremetalTasks()
        {
            using (var operation = this.Operation(0L, "Очистка старых baremetal задач планировщика WinDows", ReportLogModes.Undefined, LogLevel.Info, null, false))
            {
                string pattern = "$$$_Baremetal_backup_";
                using (var scheduler = new Scheduler())
                {
                    int deleted = 0;
                    foreach (var task in scheduler.GetTasks(ScheduledTaskNaming.DestinationPath))
                    {
                        if (task.Name.Contains(pattern))
                        {
                            // Tasks are deleted while the list returned by GetTasks is being
                            // enumerated.
                            scheduler.DeleteTask(task.Name);
                            operation.Info("Задача удалена: " + task.Name);
                            ++deleted;
                        }
                    }
                    operation.Info(string.Format("Удалено {0} задач", deleted));
                }
            }
        }

        /// <summary>
        /// For login "bob" and isFull true, the arguments end with "/EXCHANGE-PROTECT/FULL-BACKUP".
        /// For an incremental task they end with "/INCREMENTAL-ONLY". The task name comes from the
        /// shared naming helper.
        /// </summary>
        private bool ScheduleExchangeTaskimpl(string login, ScheduledTaskIdentity scheduledTaskIdentity, TaskTimeBase taskTime, bool isFull)
        {
            string forcedArgument = isFull ? "/FULL-BACKUP" : "/INCREMENTAL-ONLY";
            string taskName = ScheduledTaskNaming.GetExchangeTaskName(login, isFull);
            string arguments =
                "/BACKUP:SCHEDULE:/LOGIN:" + login + "/" + ApplicationSettings.ViewModeSystem + "/EXCHANGE-PROTECT" + forcedArgument;
            return SaveTask(scheduledTaskIdentity, BackupScheduler.UploadAgentPath, arguments, taskName, ScheduledTaskNaming.DestinationPath, taskTime, ApplicationSettings.ApplicationFolder);
        }

        /// <summary>
        /// The true case creates the task whose name ends in "/BAREMETAL-ONLY" and whose arguments
        /// end in "/FULL-BACKUP". The false case uses the bare prefix plus login as the name and
        /// adds no mode argument.
        /// </summary>
        private bool ScheduleBaremetalTaskImpl(string login, ScheduledTaskIdentity scheduledTaskIdentity, TaskTimeBase taskTime, bool isBaremetal)
        {
            string forcedArgument = null;
            string argumentMode = null;
            if (isBaremetal)
            {
                forcedArgument = "/BAREMETAL-ONLY";
                argumentMode = "/FULL-BACKUP";
            }
            string taskName = StringExtensions.F("{0}{1}{2}", ScheduledTaskNaming.BaremetalPrefix, login, forcedArgument);
            string arguments = StringExtensions.F(@"/BACKUP:SCHEDULE:/LOGIN:{0}{1}", login, argumentMode);

            // Unlike the other backup kinds, these tasks are saved without highest privileges.
            return SaveTask(scheduledTaskIdentity, BackupScheduler.UploadAgentPath, arguments, taskName, ScheduledTaskNaming.DestinationPath, taskTime, ApplicationSettings.ApplicationFolder, false, false, false);
        }

        /// <summary>
        /// Built like the Exchange tasks, with "/MSSQL-BACKUP" placed before the full or
        /// incremental flag.
        /// </summary>
        private bool ScheduleMsSqlTaskImpl(string login, ScheduledTaskIdentity scheduledTaskIdentity, TaskTimeBase taskTime, bool isFull)
        {
            string forcedArgument = isFull ? "/FULL-BACKUP" : "/INCREMENTAL-ONLY";
            string taskName = ScheduledTaskNaming.GetMsSqlTaskName(login, isFull);
            string arguments =
                "/BACKUP:SCHEDULE:/LOGIN:" + login + "/" + ApplicationSettings.ViewModeSystem + "/MSSQL-BACKUP" + forcedArgument;
            return SaveTask(scheduledTaskIdentity, BackupScheduler.UploadAgentPath, arguments, taskName, ScheduledTaskNaming.DestinationPath, taskTime, ApplicationSettings.ApplicationFolder);
        }
        #endregion

        /// <summary>
        /// Each member has an explicit value from 0 to 7, so the numbers stay fixed if the members
        /// are reordered.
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
        }
    }
}
