using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Microsoft.Win32.TaskScheduler;
using DorbeVex.Common;

namespace VALSAFEN.Integration.Scheduler2
{
    public class Scheduler : IDisposable
    {
        private TaskService taskService = new TaskService();
        private static readonly Version WinXPVersion = new Version(1, 1);

        public static string OnlineTasksCreator
        {
            get
            {
                return "Online Backup Scheduler";
            }
        }

        public static string LocalTasksCreator
        {
            get
            {
                return "Local Backup Scheduler";
            }
        }

        public static string LiveProtectTaskCreator
        {
            get
            {
                return "Live Protect Scheduler";
            }
        }

        public static string LiveProtectTaskName
        {
            get
            {
                return "Online Backup Live Protect";
            }
        }

        public static string UpdateNotifierTaskName
        {
            get
            {
                return "Online Backup Update Notifier";
            }
        }

        /// <summary>
        /// Open Task with given name
        /// </summary>
        /// <param name="taskName">taskName</param>
        /// <returns>Microsoft.Win32.TaskScheduler.Task or null (if executable file of task not exists)</returns>
        public Task OpenTask(string taskName)
        {
            return taskService.GetTask(taskName);
        }

        /// <summary>
        /// Create Task with given name
        /// </summary>
        /// <param name="name">taskname</param>
        /// <param name="runWithHighestPrivileges">True - run with highest possible privileges</param>
        /// <returns>MicrosoftTask</returns>
        public Task CreateTask(string name, bool runWithHighestPrivileges = true)
        {
            TaskDefinition taskDefinition = taskService.NewTask();
            // Run level is set before registration so it is stored with the definition.
            UpdateTaskPrivilegies(taskDefinition, runWithHighestPrivileges);

            // Create task and add to the task
            // This is kind of hack. For some reason there is bug in Task Scheduler library. If
            // I add action before I call RegisterTaskDefinition in constructor, task will have only
            // default LogonTrigger. I was trying to call Triggers.Clear, but then task is not
            // saved. I assume that this is because there are no action for the task. So I added 
            // dummy action in the constructor. I assume that this is not true for windows xp, but 
            // ClearTriggers in only made when there are tasks for Online Backup application, so I assume
            // that there will be default task for online backup with actions.
            ExecAction modelAction = new ExecAction("DummyAction");
            // The placeholder action is replaced later by whoever configures the task; it exists
            // so the definition can be registered now.
            taskDefinition.Actions.Add(modelAction);

            var currentUser = WindowsIdentity.GetCurrent();
            string userName = null;
            if (currentUser != null)
            {
                userName = currentUser.Name;
                currentUser.Dispose();
            }

            // TaskCreation.Create fails if a task with this name already exists; callers should
            // check ExistsTask first. No password is passed because the interactive token logon
            // uses the signed-in session.
            taskService.RootFolder.RegisterTaskDefinition(name, taskDefinition, TaskCreation.Create, userName, null, TaskLogonType.InteractiveToken);

            // The registered task is read back so callers get the stored instance, not the local
            // definition.
            return taskService.GetTask(name);
        }

        
        /// <summary>
        /// Save Task to the Sytem Task Scheduler
        /// </summary>
        /// <param name="task">Task</param>
        /// <param name="userName">Username</param>
        /// <param name="password">Password</param>
        public void SaveTask(Task task, string userName, string password)
        {
            // CreateOrUpdate overwrites an existing task of the same name; the logon type already
            // in the definition is kept.
            taskService.RootFolder.RegisterTaskDefinition(
                task.Name,
                task.Definition,
                TaskCreation.CreateOrUpdate,
                userName,
                password,
                task.Definition.Principal.LogonType);
        }

        /// <summary>
        /// Delete task with given name
        /// </summary>
        /// <param name="taskName">taskName</param>
        public void DeleteTask(string taskName)
        {
            taskService.RootFolder.DeleteTask(taskName);
        }


        /// <summary>
        /// Delete all tasks with given creator
        /// </summary>
        public void DeleteAllTasksFor(string creator)
        {
            // AllTasks may yield null entries, which are skipped. Unlike GetTasks, a failure
            // reading a definition here is not caught and ends the loop.
            foreach (Task item in taskService.RootFolder.AllTasks)
            {
                if (item != null)
                {
                    // Matching is by exact, case-sensitive Author string.
                    if (item.Definition.RegistrationInfo.Author == creator)
                    {
                        taskService.RootFolder.DeleteTask(item.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Get all tasks created by Local Backup folder
        /// </summary>
        public List<Task> GetLocalBackupTasks()
        {
            return GetTasks(LocalTasksCreator);
        }
        /// <summary>
        /// Get all tasks created by OnLine Backup folder
        /// </summary>
        public List<Task> GetOnlineBackupTasks()
        {
            return GetTasks(OnlineTasksCreator);
        }

        /// <summary>
        /// Tasks whose definition cannot be read are logged and left out, so one broken task does
        /// not hide the rest.
        /// </summary>
        private List<Task> GetTasks(string creator)
        {
            List<Task> result = new List<Task>();
            foreach (var task in taskService.RootFolder.AllTasks)
            {
                if (task != null)
                {
                    try
                    {
                        if (task.Definition.RegistrationInfo.Author == creator)
                        {
                            result.Add(task);
                        }
                    }
                    catch (Exception exception)
                    {
                        SysLog.Debug(exception, string.Format("An exception occured during accepting task details. Name of task: {0}", task.Name));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Check if exists task
        /// </summary>
        /// <param name="taskName">task name</param>
        /// <returns></returns>
        public bool ExistsTask(string taskName)
        {
            // Only tasks directly in the root folder are checked, not subfolders.
            var tasks = taskService.RootFolder.Tasks;
            return tasks.Any(t => t.Name == taskName);
        }

        /// <summary>
        /// Create task for live protect
        /// </summary>
        public bool CreateTaskForliveProtect(string liveProtectExe, string liveProtectArgs, bool hide)
        {
            string taskName = LiveProtectTaskName;

            // Returns false without touching an existing task, so settings of an earlier
            // registration are never updated here.
            if (ExistsTask(taskName))
            {
                return false;
            }

            // Create an action that will launch live protect whenever the trigger fires
            string filePath = Path.Combine(ApplicationSettings.ApplicationFolder, liveProtectExe);
            ExecAction modelAction = new ExecAction(filePath);
            modelAction.WorkingDirectory = ApplicationSettings.ApplicationFolder;
            modelAction.Arguments = liveProtectArgs;

            TaskDefinition activateEdge = taskService.NewTask();
            activateEdge.Settings.Hidden = hide;
            activateEdge.RegistrationInfo.Author = LiveProtectTaskCreator;
            activateEdge.Principal.LogonType = TaskLogonType.InteractiveToken;
            activateEdge.Actions.Add(modelAction);
         
            var currentUser = WindowsIdentity.GetCurrent();
            string userName = null;
            if (currentUser != null)
            {
                userName = currentUser.Name;
                currentUser.Dispose();
            }

            // On login trigger:
            LogonTrigger logonTrigger = new LogonTrigger();

            // Clearing first guarantees the logon trigger is the only one.
            activateEdge.Triggers.Clear();
            activateEdge.Triggers.Add(logonTrigger);
          
            taskService.RootFolder.RegisterTaskDefinition(taskName, activateEdge, TaskCreation.Create, userName, null, activateEdge.Principal.LogonType); // create and save the task.

            return true;
        }

        public void UpdateTaskPrivilegies(TaskDefinition taskDefinition, bool runWithHighestPrivileges)
        {
            // Highest run level is only applied when the scheduler supports more than version 1.1;
            // otherwise, and whenever not requested, the task runs as a limited user.
            if (runWithHighestPrivileges && taskService.HighestSupportedVersion > WinXPVersion)
            {
                taskDefinition.Principal.RunLevel = TaskRunLevel.Highest;
            }
            else
            {
                taskDefinition.Principal.RunLevel = TaskRunLevel.LUA;
            }
        }

        /// <summary>
        /// Maps the System.DayOfWeek value to the scheduler flag enum; the final return is only
        /// reached for values outside the seven days.
        /// </summary>
        private static DaysOfTheWeek ThisDayOfTheWeek()
        {
            switch (DateTime.Now.DayOfWeek)
            {
                case DayOfWeek.Monday: return DaysOfTheWeek.Monday;
                case DayOfWeek.Tuesday: return DaysOfTheWeek.Tuesday;
                case DayOfWeek.Wednesday: return DaysOfTheWeek.Wednesday;
                case DayOfWeek.Thursday: return DaysOfTheWeek.Thursday;
                case DayOfWeek.Friday: return DaysOfTheWeek.Friday;
                case DayOfWeek.Saturday: return DaysOfTheWeek.Saturday;
                case DayOfWeek.Sunday: return DaysOfTheWeek.Sunday;
            }
            return DaysOfTheWeek.Monday;
        }

        /// <summary>
        /// Create task for update notifier
        /// </summary>
        public bool CreateTaskForUpdateNotifier(string updateNotifierExe)
        {
            string taskName = UpdateNotifierTaskName;

            // Same rule as for live protect: an existing task is left as is and false is returned.
            if (ExistsTask(taskName))
            {
                return false;
            }

            // Create an action that will launch the update notifier whenever a trigger fires
            string filePath = Path.Combine(ApplicationSettings.ApplicationFolder, updateNotifierExe);
            ExecAction modelAction = new ExecAction(filePath);
            modelAction.WorkingDirectory = ApplicationSettings.ApplicationFolder;

            TaskDefinition activateEdge = taskService.NewTask();
            activateEdge.Settings.Hidden = false;
            activateEdge.RegistrationInfo.Author = taskName;
            activateEdge.Principal.LogonType = TaskLogonType.InteractiveToken;
            activateEdge.Actions.Add(modelAction);
            
            var currentUser = WindowsIdentity.GetCurrent();
            string userName = null;
            if (currentUser != null)
            {
                userName = currentUser.Name;
                currentUser.Dispose();
            }

            // On login trigger:
            WeeklyTrigger weeklyTrigger = new WeeklyTrigger(ThisDayOfTheWeek());
            LogonTrigger logonTrigger = new LogonTrigger();

            activateEdge.Triggers.Clear();
            activateEdge.Triggers.Add(logonTrigger);
            activateEdge.Triggers.Add(weeklyTrigger);
           
            taskService.RootFolder.RegisterTaskDefinition(taskName, activateEdge, TaskCreation.Create, userName, null, activateEdge.Principal.LogonType); // create and save the task.

            return true;
        }

        #region IDisposable implmentation
        /// <summary>
        /// Safe to call more than once; after disposal the service field is null and other members
        /// will throw.
        /// </summary>
        public void Dispose()
        {
            if (taskService != null)
            {
                taskService.Dispose();
                taskService = null;
            }
        }
        #endregion
    }
}
