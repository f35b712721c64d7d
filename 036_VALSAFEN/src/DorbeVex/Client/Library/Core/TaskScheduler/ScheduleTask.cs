/*
 * Holds one scheduled task's name, triggers, actions, logon type, data, next run time, end time
 * and user id, and converts it both ways to the SDK ScheduleTaskContract through explicit casts.
 * Each cast turns null into null and converts the trigger and action collections one element at a
 * time through their own explicit casts. A null collection stays null rather than becoming empty.
 * Logon types cross to the contract enum by numeric value, so both enums must keep the same
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.Integration.Scheduler2.TaskTriggers;
using VALSAFEN.SDK.Contracts.Scheduling;

namespace DorbeVex.Client.Library.Core.TaskScheduler
{
    /// <summary>
    /// Pairs the task for full backups with the task for incremental ones; either may be left null.
    /// </summary>
    public class ScheduleFullAndIncrementalTasks
    {
        public ScheduleTask Full { get; set; }
        public ScheduleTask Incremental { get; set; }
    }

    public class ScheduleTask
    {
        /// <summary>
        /// The name goes through Guard.AgainstNullOrEmpty before it is stored, and the cast from a
        /// contract passes through here, so the contract's Name must meet the same check.
        /// </summary>
        public ScheduleTask(string name)
        {
            Guard.AgainstNullOrEmpty(name, nameof(name));
            Name = name;
        }

        public string Name { get; set; }
        public virtual IReadOnlyCollection<TaskTriggerSingle> Triggers { get; set; }

        public IReadOnlyCollection<ScheduleTaskAction> Actions { get; set; }

        public virtual LogonTypes LogonType { get; set; }

        public virtual string Data { get; set; }

        public virtual DateTime NextRunTime { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// Returns the first trigger that is also a TaskTimeBase, skipping triggers of other types;
        /// it returns null when Triggers is null or no trigger matches.
        /// </summary>
        public TaskTimeBase GetTaskFirstTime()
        {
            var useTriggers = Triggers;
            if (useTriggers == null)
                return null;
            return useTriggers.OfType<TaskTimeBase>().FirstOrDefault();
        }

        /// <summary>
        /// Numbered 0 to 6 to match the contract enum, since both contract casts convert by value
        /// rather than by name.
        /// </summary>
        public enum LogonTypes
        {
            None = 0,
            Password = 1,
            S4U = 2,
            InteractiveToken = 3,
            Group = 4,
            ServiceAccount = 5,
            InteractiveTokenOrPassword = 6
        }

        /// <summary>
        /// Maps each TaskLogonType member by name; any value outside those seven members, such as
        /// (TaskLogonType)99, falls to the default branch and throws ArgumentOutOfRangeException.
        /// </summary>
        public static LogonTypes TaskLogonTypeToLogonTypes(TaskLogonType taskLogonType)
        {
            switch (taskLogonType)
            {
                case TaskLogonType.None:
                    return LogonTypes.None;
                case TaskLogonType.Password:
                    return LogonTypes.Password;
                case TaskLogonType.S4U:
                    return LogonTypes.S4U;
                case TaskLogonType.InteractiveToken:
                    return LogonTypes.InteractiveToken;
                case TaskLogonType.Group:
                    return LogonTypes.Group;
                case TaskLogonType.ServiceAccount:
                    return LogonTypes.ServiceAccount;
                case TaskLogonType.InteractiveTokenOrPassword:
                    return LogonTypes.InteractiveTokenOrPassword;
                default:
                    throw new ArgumentOutOfRangeException(nameof(taskLogonType), taskLogonType, null);
            }
        }

        public DateTime EndTime { get; set; }

        public static explicit operator ScheduleTask(ScheduleTaskContract scheduleTaskContract)
        {
            if (scheduleTaskContract == null)
                return null;

            // The LogonType cast here checks nothing, so an out-of-range contract value is carried
            // into LogonTypes unchanged.
            var contract = new ScheduleTask(scheduleTaskContract.Name)
            {
                Triggers = scheduleTaskContract.Triggers?.Select(item => (TaskTriggerSingle) item).ToArray(),
                Actions = scheduleTaskContract.Actions?.Select(item => (ScheduleTaskAction) item).ToArray(),
                NextRunTime = scheduleTaskContract.NextRunTime,
                EndTime = scheduleTaskContract.EndTime,
                Data = scheduleTaskContract.Data,
                LogonType = (LogonTypes)scheduleTaskContract.LogonType,
                UserId = scheduleTaskContract.UserId
            };

            return contract;
        }

        public static explicit operator ScheduleTaskContract(ScheduleTask scheduleTask)
        {
            if (scheduleTask == null)
                return null;

            // Name is copied without a check, so a task built this way always has the non-empty
            // name the constructor required.
            var contract = new ScheduleTaskContract
            {
                Name = scheduleTask.Name,
                Triggers = scheduleTask.Triggers?.Select(item => (TaskTriggerContract) item).ToArray(),
                Actions = scheduleTask.Actions?.Select(item => (ScheduleTaskActionContract) item).ToArray(),
                NextRunTime = scheduleTask.NextRunTime,
                EndTime = scheduleTask.EndTime,
                Data = scheduleTask.Data,
                LogonType = (VALSAFEN.SDK.Contracts.DataContracts.Enums.LogonTypesContract)scheduleTask.LogonType,
                UserId = scheduleTask.UserId
            };

            return contract;
        }
    }
}
