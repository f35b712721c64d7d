/*
 * Creates, lists and checks Windows Task Scheduler tasks that run the local backup program.
 * SaveTaskLocalBackup quotes the task name, backup mode and target file into one argument string.
 * It then hands that string to SaveTask, which reuses or creates the task by name, replaces its
 * action and trigger, and saves it under the current user. Every local task is stamped with
 * Scheduler.LocalTasksCreator as author, which is how GetTasksLocalBackup picks them out again.
 * Each method opens and disposes its own Scheduler, so no state is shared between calls.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Principal;

using DorbeVex.Common;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Integration.Scheduler2;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using Task = Microsoft.Win32.TaskScheduler.Task;
using DorbeVex.Client.Library.Core.TaskScheduler;

namespace DorbeVex.Client.Library.TaskSheduler
{
    public class TaskService
    {        
        /// <summary>
        /// Each value is wrapped in double quotes and separated by one space, so a value with
        /// spaces stays a single argument; e.g. ("Daily", "full", "D:\Backups\set.bak") gives
        /// "Daily" "full" "D:\Backups\set.bak".
        /// </summary>
        public static string GetParametersForLocalBackup(string taskName, string backupMode,
                                                    string backupFileName)
        {
            return string.Format("\"{0}\" \"{1}\" \"{2}\"",
                taskName, backupMode, backupFileName);
        }

        /// <summary>
        /// Passes no credentials, so the task runs with the current user's interactive token. The
        /// working directory is the folder of backupFileName, and a relative name is resolved
        /// against the process's current directory.
        /// </summary>
        public static Task SaveTaskLocalBackup(TaskTimeBase taskTime, string taskName,
                                                                     string applicationPath,
                                                                     string backupMode,
                                                                     string backupFileName, bool disabled = false)
        {
            // LStorage.exe "schedule Task Name" "backup mode" "destination Backup Name"
            string applicationParameters = GetParametersForLocalBackup(taskName, backupMode, backupFileName);

            return SaveTask(null, applicationPath, applicationParameters,
                            taskName, Scheduler.LocalTasksCreator, taskTime, 
                            new FileInfo(backupFileName).Directory.FullName, disabled);
        }

        /// <summary>
        /// Works as create-or-overwrite by name: an existing task called taskName is reused and its
        /// contents replaced, otherwise a new one is created. Returns the saved task, or null after
        /// logging when creation or saving fails, so callers must check for null.
        /// </summary>
        private static Task SaveTask(WindowsCredentials windowsCredentials,
                                                string applicationPath,
                                                string applicationParameters,
                                                string taskName, string creator, TaskTimeBase taskTime,
                                                string workingDirectory,
                                                bool disabled)
        {
            using (Scheduler taskScheduler = new Scheduler())
            {
                Task newTask = taskScheduler.OpenTask(taskName);

                if (newTask == null)
                {
                    newTask = taskScheduler.CreateTask(taskName);
                }

                if (newTask == null)
                {
                    SysLog.Info("Unable to create Scheduler Record. Error: NewTask() return null .");
                    return null;
                }

                // Fill in Task data
                newTask.Definition.Actions.Clear();
                // Together with the Clear above, this leaves exactly one action. Re-saving an
                // existing task therefore replaces its old command instead of adding a second one;
                // the trigger is handled the same way below.
                newTask.Definition.Actions.Add(new ExecAction(applicationPath, applicationParameters, workingDirectory));

                newTask.Definition.Triggers.Clear();
                newTask.Definition.Triggers.Add(taskTime.GetTrigger());

                string userName, password;
                // With credentials, the task logs on with the stored password of DomainAndLogin.
                // Without them, it takes the current Windows identity's name and an interactive
                // token, and no password is passed to SaveTask.
                if (windowsCredentials != null)
                {
                    newTask.Definition.Principal.LogonType = TaskLogonType.Password;
                    userName = windowsCredentials.DomainAndLogin;
                    password = windowsCredentials.Password;
                }
                else
                {
                    newTask.Definition.Principal.LogonType = TaskLogonType.InteractiveToken;
                    userName = WindowsIdentity.GetCurrent().Name;
                    password = null;
                }
                newTask.Definition.Settings.Enabled = !disabled;

                newTask.Definition.Settings.Hidden = false;
                newTask.Definition.RegistrationInfo.Author = creator;

                // Save to Scheduler
                try
                {
                    taskScheduler.SaveTask(newTask, userName, password);
                }
                catch (Exception ex)
                {
                    // A save failure is logged with the task's LastTaskResult and reported as
                    // null, the same result as a failed creation.
                    SysLog.Error(ex, "Unable to create or save Scheduler Record. Error: ExitCode = {0}.",
                        newTask.LastTaskResult);
                    return null;
                }

                return newTask;
            }
        }

        /// <summary>
        /// The local backup tasks are those whose author is the local tasks creator.
        /// </summary>
        public static System.Collections.Generic.List<Task> GetTasksLocalBackup()
        {
            using (Scheduler taskScheduler = new Scheduler())
            {
                return taskScheduler.GetTasks(Scheduler.LocalTasksCreator);
            }
        }

        /// <summary>
        /// The check uses only the task name; unlike GetTasksLocalBackup, the author is not
        /// compared here.
        /// </summary>
        public static bool ExistLocalBackupTasksName(string taskName)
        {
            using (Scheduler taskScheduler = new Scheduler())
            {
                return taskScheduler.ExistsTask(taskName);
            }
        }
    }
}
