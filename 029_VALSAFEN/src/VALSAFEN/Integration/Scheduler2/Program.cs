/*
 * Wraps one Windows Task Scheduler connection to create, look up, save and delete scheduled tasks
 * in the root folder. Tasks are tagged by their registration Author, and GetTasks and
 * DeleteAllTasksFor select tasks by that value. The Create methods build a new definition with
 * triggers and an action that runs a program from Context.I.ApplicationFolder. They then register
 * it under the current Windows user with an interactive token, so no password is passed. The
 * TaskService is opened when the object is created and released by Dispose, after which the other
 * methods have no service to call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32.TaskScheduler;
using Action = Microsoft.Win32.TaskScheduler.Action;
using System.Linq;
using System.Windows.Forms;
using Task = Microsoft.Win32.TaskScheduler.Task;

namespace VALSAFEN.Integration.Scheduler2
{
    public sealed class Scheduler : IDisposable
    {
        /// <summary>
        /// Only a scheduler whose HighestSupportedVersion is above this value gets the Highest run
        /// level in UpdateTaskPrivilegies; this version and lower ones get LUA.
        /// </summary>
        static readonly Version WinXPVersion = new Version(1, 1);

        TaskService _taskService = new TaskService();

        [Obsolete("Use BackupSchedulerContants.OnlineTasksCreator")]
        public static string OnlineTasksCreator { get { return "Online Backup Scheduler"; } }

        [Obsolete("Use BackupSchedulerContants.LocalTasksCreator")]
        public static string LocalTasksCreator { get { return "Local Backup Scheduler"; } }

        [Obsolete("Use BackupSchedulerContants.LiveProtectTaskCreator")]
        public static string LiveProtectTaskCreator { get { return "Live Protect Scheduler"; } }

        [Obsolete("Use BackupSchedulerContants.LiveProtectTaskName")]
        public static string LiveProtectTaskName { get { return "Online Backup Live Protect"; } }

        [Obsolete("Use BackupSchedulerContants.UpdateNotifierTaskName")]
        public static string UpdateNotifierTaskName { get { return "Online Backup Update Notifier"; } }

        public Task OpenTask(string taskName)
        {
            return _taskService.GetTask(taskName);
        }

        /// <summary>
        /// Registers an almost empty task and returns it as read back by name. A definition needs
        /// at least one action to register, so a placeholder ExecAction is added.
        /// TaskCreation.Create is used, so registering a name that already exists fails rather than
        /// replacing it.
        /// </summary>
        public Task CreateTask(string name, bool runWithHighestPrivileges = true)
        {
            var t = _taskService.NewTask();

            UpdateTaskPrivilegies(t, runWithHighestPrivileges);

            var da = new ExecAction("DummyAction", null, null);
            t.Actions.Add(da);

            string username;
            using (var identity = WindowsIdentity.GetCurrent())
            {
                username = identity.Name;
            }

            // Registered as the current user with an interactive token, so no password is needed.
            _taskService.RootFolder.RegisterTaskDefinition(name, t, TaskCreation.Create, username, null, TaskLogonType.InteractiveToken);

            return _taskService.GetTask(name);
        }

        /// <summary>
        /// Re-registers the task's current definition under its own name, creating it if missing,
        /// and keeps whatever logon type the definition's principal already has.
        /// </summary>
        public void SaveTask(Task task, string userName, string password)
        {
            _taskService.RootFolder.RegisterTaskDefinition(task.Name, task.Definition, TaskCreation.CreateOrUpdate, userName, password,
                 task.Definition.Principal.LogonType);

        }

        public void DeleteTask(string taskName)
        {
            _taskService.RootFolder.DeleteTask(taskName);
        }

        /// <summary>
        /// Deletes every task whose Author equals creator exactly; entries that come back null are
        /// skipped.
        /// </summary>
        public void DeleteAllTasksFor(string creator)
        {
            foreach (Task t in _taskService.RootFolder.AllTasks)
            {
                if (t == null)
                    continue;

                // Matches on Author, which the Create methods below set to their creator.
                if (t.Definition.RegistrationInfo.Author == creator)
                    _taskService.RootFolder.DeleteTask(t.Name);
            }
        }

        [Obsolete("Support of the old version of the LocalBackup was discontinued")]
        public List<Task> GetLocalBackupTasks()
        {
            return GetTasks(LocalTasksCreator);
        }

        [Obsolete("Use BackupScheduler")]
        public List<Task> GetOnlineBackupTasks()
        {
            return GetTasks(OnlineTasksCreator);
        }

        /// <summary>
        /// Collects root-folder tasks whose Author equals creator. An exception while reading a
        /// task's definition is swallowed, so that task is left out instead of ending the scan;
        /// with no match the result is an empty list, not null.
        /// </summary>
        public List<Task> GetTasks(string creator)
        {
            var tasks = new List<Task>();

            foreach (Task t in _taskService.RootFolder.Tasks)
            {
                if (t == null)
                    continue;
                try
                {
                    if (t.Definition.RegistrationInfo.Author == creator)
                        tasks.Add(t);
                }
                catch (Exception)
                {
                }
            }
            return tasks;
        }

        /// <summary>
        /// Compares names exactly, case included, and looks only at tasks directly in the root
        /// folder.
        /// </summary>
        public bool ExistsTask(string taskName)
        {
            var tasks = _taskService.RootFolder.Tasks;
            return tasks.Any(t => t.Name == taskName);
        }


        public bool ExistsTask(Func<Task, bool> filter)
        {
            var tasks = _taskService.RootFolder.Tasks;
            return tasks.Any(filter);
        }

        /// <summary>
        /// Returns false and changes nothing when a task with the notifier name already exists;
        /// otherwise it registers the task and returns true. Unlike the live protect task, Author
        /// here is set to the task name itself.
        /// </summary>
        [Obsolete("Use BackupScheduler.CreateTaskForUpdateNotifier")]
        public bool CreateTaskForUpdateNotifier(string updateNotifierExe)
        {
            var tName = UpdateNotifierTaskName;

            if (ExistsTask(tName))
                return false;

            var updateNotifierExePath = Path.Combine(Context.I.ApplicationFolder, updateNotifierExe);

            var da = new ExecAction(updateNotifierExePath) { WorkingDirectory = Context.I.ApplicationFolder };

            var t = _taskService.NewTask();

            t.Settings.Hidden = false;
            t.RegistrationInfo.Author = tName;
            t.Principal.LogonType = TaskLogonType.InteractiveToken;
            t.Actions.Add(da);
            // A null identity leaves the user name null for registration.
            var u = WindowsIdentity.GetCurrent();
            string un = null;
            if (u != null)
            {
                un = u.Name; u.Dispose();
            }

            // The task runs at each logon and weekly on the weekday it was created; for example, a
            // task created on a Wednesday repeats every Wednesday.
            var w = new WeeklyTrigger(ThisDayOfTheWeek());

            var tg = new LogonTrigger();
            t.Triggers.Clear();
            t.Triggers.Add(tg);
            t.Triggers.Add(w);
            _taskService.RootFolder.RegisterTaskDefinition(tName, t, TaskCreation.Create, un, null, t.Principal.LogonType);

            return true;
        }

        /// <summary>
        /// Same flow as the notifier task, but with arguments, a caller-chosen Hidden flag, the
        /// LiveProtectTaskCreator author and only a logon trigger.
        /// </summary>
        [Obsolete("Use BackupScheduler.CreateTaskForliveProtect")]
        public bool CreateTaskForliveProtect(string liveProtectExe, string liveProtectArgs,
            bool hide)
        {
            var tName = LiveProtectTaskName;

            if (ExistsTask(tName))
                return false;

            var liveProtectExePath = Path.Combine(Context.I.ApplicationFolder, liveProtectExe);

            var da = new ExecAction(liveProtectExePath) { WorkingDirectory = Context.I.ApplicationFolder, Arguments = liveProtectArgs };

            var t = _taskService.NewTask();

            t.Settings.Hidden = hide;
            t.RegistrationInfo.Author = LiveProtectTaskCreator;
            t.Principal.LogonType = TaskLogonType.InteractiveToken;
            t.Actions.Add(da);
            string un;
            using (var u = WindowsIdentity.GetCurrent())
            {
                un = u.Name;
            }

            var tg = new LogonTrigger();
            t.Triggers.Clear();
            t.Triggers.Add(tg);
            _taskService.RootFolder.RegisterTaskDefinition(tName, t, TaskCreation.Create, un, null, t.Principal.LogonType);

            return true;
        }

        /// <summary>
        /// Maps the local current date's System.DayOfWeek to the scheduler's DaysOfTheWeek flag;
        /// any value outside the seven days falls back to Monday.
        /// </summary>
        public static DaysOfTheWeek ThisDayOfTheWeek()
        {
            var today = DateTime.Now;
            switch (today.DayOfWeek)
            {
                case System.DayOfWeek.Monday:
                    return DaysOfTheWeek.Monday;
                case System.DayOfWeek.Tuesday:
                    return DaysOfTheWeek.Tuesday;
                case System.DayOfWeek.Wednesday:
                    return DaysOfTheWeek.Wednesday;
                case System.DayOfWeek.Thursday:
                    return DaysOfTheWeek.Thursday;
                case System.DayOfWeek.Friday:
                    return DaysOfTheWeek.Friday;
                case System.DayOfWeek.Saturday:
                    return DaysOfTheWeek.Saturday;
                case System.DayOfWeek.Sunday:
                    return DaysOfTheWeek.Sunday;
                default:
                    return DaysOfTheWeek.Monday;
            }
        }

        /// <summary>
        /// Makes sure the ValleLin event source exists, then, if no task by that name exists yet,
        /// registers a hidden task that runs NET START for sagentservice when that event is logged.
        /// A null log name for CreateEventSource puts the source in the Application log, which the
        /// trigger's query reads.
        /// </summary>
        public void CreateObraLioStartSchedule()
        {
            if (!EventLog.SourceExists("ValleLin"))
            {
                EventLog.CreateEventSource("ValleLin", null);
            }

            var tName = "StartObraLioService";

            if (ExistsTask(tName))
                return;

            var t = _taskService.NewTask();
            t.Settings.Hidden = true;
            t.RegistrationInfo.Author = tName;
            t.Principal.LogonType = TaskLogonType.InteractiveToken;

            // Fires on event ID 1000 from the ValleLin source in the Application log, the source
            // registered above.
            var et = new EventTrigger { Subscription = "<QueryList><Query Id=\"0\" Path=\"Application\"><Select Path=\"Application\">*[System[Provider[@Name='ValleLin'] and EventID=1000]]</Select></Query></QueryList>" };
            t.Triggers.Add(et);

            var da = new ExecAction("NET", "START \"sagentservice\"");
            t.Actions.Add(da);

            string un;
            using (var u = WindowsIdentity.GetCurrent())
            {
                un = u.Name;
            }

            _taskService.RootFolder.RegisterTaskDefinition(tName, t, TaskCreation.Create, un, null, t.Principal.LogonType);
        }

        /// <summary>
        /// Highest is applied only when it is requested and the scheduler is newer than version
        /// 1.1. Every other case sets LUA, so calling this with false also lowers a task that was
        /// set to Highest.
        /// </summary>
        public void UpdateTaskPrivilegies(TaskDefinition taskDefinition, bool runWithHighestPrivileges)
        {
            if (runWithHighestPrivileges &&
                _taskService.HighestSupportedVersion > WinXPVersion)
            {
                taskDefinition.Principal.RunLevel = TaskRunLevel.Highest;
            }
            else
            {
                // Revert back to normal privileges 
                taskDefinition.Principal.RunLevel = TaskRunLevel.LUA;
            }
        }

        /// <summary>
        /// Setting the field to null makes a second Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            if (_taskService != null)
            {
                _taskService.Dispose();
                _taskService = null;
            }
        }

    }

}
