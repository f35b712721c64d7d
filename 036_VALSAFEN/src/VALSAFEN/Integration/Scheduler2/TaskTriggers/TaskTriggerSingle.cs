/*
 * Converts Windows Task Scheduler triggers and service contract objects into internal
 * single-trigger types and back. Only time-based triggers, handled through TaskTimeBase, and logon
 * triggers are supported. Each single trigger also acts as a one-element collection through
 * TaskTriggerSingleEnumerator. This lets it stand wherever a TaskTriggerBase is enumerated, beside
 * TaskTriggerMulti.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;

using Microsoft.Win32.TaskScheduler;
using Trigger = Microsoft.Win32.TaskScheduler.Trigger;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.SDK.Contracts.Faults;
using VALSAFEN.SDK.Contracts.Scheduling;

namespace VALSAFEN.Integration.Scheduler2.TaskTriggers
{
    public abstract class TaskTriggerSingle : TaskTriggerBase
    {
        #region Create Trigger - Winmsds
        /// <summary>
        /// Daily, Monthly, MonthlyDOW and Weekly triggers go to TaskTimeBase.CreateTaskTime
        /// together with the task parameters. Logon ignores the parameters. Any other trigger type
        /// returns null, so callers must handle null for unsupported triggers.
        /// </summary>
        public static TaskTriggerSingle CreateTaskSchedule(Trigger trigger, string taskParameters = null)
        {
            switch (trigger.TriggerType)
            {
                case TaskTriggerType.Daily:
                case TaskTriggerType.Monthly:
                case TaskTriggerType.MonthlyDOW:
                case TaskTriggerType.Weekly:
                    return TaskTimeBase.CreateTaskTime(trigger, taskParameters);
                case TaskTriggerType.Logon:
                    return new TaskTriggerLogon();
                default:
                    return null;
            }
        }
        #endregion

        #region Operators
        /// <summary>
        /// Null maps to null. A subclass that is neither time-based nor logon raises a
        /// FaultException carrying InvalidContractData, so the service caller gets a typed fault.
        /// </summary>
        public static explicit operator TaskTriggerContract(TaskTriggerSingle taskTrigger)
        {
            if (taskTrigger == null)
                return null;

            if (taskTrigger is TaskTimeBase taskTimeBase)
                return (TaskTimeBaseContract) taskTimeBase;

            if (taskTrigger is TaskTriggerLogon)
                return new TaskTriggerLogonContract();

            throw new FaultException<InvalidContractData>(new InvalidContractData() { Message = "Unknown Scheduling Type." }, new FaultReason("Unknown Scheduling Type."));
        }

        /// <summary>
        /// Mirrors the conversion above in the opposite direction, from contract to internal type,
        /// with the same handling of null and unknown types.
        /// </summary>
        public static explicit operator TaskTriggerSingle(TaskTriggerContract taskTriggerContract)
        {
            if (taskTriggerContract == null)
                return null;

            if (taskTriggerContract is TaskTimeBaseContract taskTimeBaseContract)
                return (TaskTimeBase) taskTimeBaseContract;

            if (taskTriggerContract is TaskTriggerLogonContract)
                return new TaskTriggerLogon();

            throw new FaultException<InvalidContractData>(new InvalidContractData() { Message = "Unknown Scheduling Type." }, new FaultReason("Unknown Scheduling Type."));
        }
        #endregion

        #region IEnumerable
        /// <summary>
        /// Each call builds a fresh enumerator, so separate loops over the same trigger each see it
        /// once.
        /// </summary>
        public override IEnumerator<TaskTriggerSingle> GetEnumerator() => new TaskTriggerSingleEnumerator(this);

        /// <summary>
        /// Matches the enumerator, which yields exactly one item.
        /// </summary>
        public override int Count => 1; 
        #endregion
    }

    public sealed class TaskTriggerSingleEnumerator : IEnumerator<TaskTriggerSingle>
    {
        public TaskTriggerSingleEnumerator(TaskTriggerSingle taskTrigger)
        {
            Current = taskTrigger;
        }

        #region IEnumerator
        public void Dispose()
        {
            // Left Deliberately Empty.
        }

        /// <summary>
        /// Current is set at construction, so the first call only has to report true and the second
        /// reports false. A foreach over a single trigger therefore runs its body exactly once.
        /// </summary>
        public bool MoveNext()
        {
            if (_isEnumerated)
                return false;
            _isEnumerated = true;
            return true;
        }

        /// <summary>
        /// Clearing the flag lets the next MoveNext yield the trigger again.
        /// </summary>
        public void Reset()
        {
            _isEnumerated = false;
        }

        /// <summary>
        /// Current never changes, so it returns the trigger even before MoveNext or after the end.
        /// </summary>
        public TaskTriggerSingle Current { get; }

        object IEnumerator.Current => Current;
        #endregion
       
        #region Private
        private bool _isEnumerated;
        #endregion
    }
}
