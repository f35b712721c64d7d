/*
 * Models scheduled-task actions, where an executable action carrying only its arguments is the
 * sole concrete kind, and converts them to and from the task scheduler library's Action and the
 * SDK action contracts. Casts on the base class check the runtime type and hand off to the
 * ScheduleTaskExeAction casts. Null converts to null, and any other subtype throws an
 * invalid-contract fault.
 */
using System;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.SDK.Contracts.Faults;
using VALSAFEN.SDK.Contracts.Scheduling;

namespace DorbeVex.Client.Library.Core.TaskScheduler
{
    public abstract class ScheduleTaskAction
    {
        /// <summary>
        /// Only an ExecAction yields a result, and only its Arguments are kept; any other kind of
        /// library action gives null, so callers must handle a null return.
        /// </summary>
        public static ScheduleTaskAction ToAction(Microsoft.Win32.TaskScheduler.Action scheduleAction)
        {
            Guard.AgainstNull(scheduleAction, nameof(scheduleAction));
            if (scheduleAction is ExecAction execAction)
                return new ScheduleTaskExeAction(execAction.Arguments);
            return null;
        }

        public static explicit operator ScheduleTaskAction(ScheduleTaskActionContract scheduleTaskActionContract)
        {
            if (scheduleTaskActionContract == null)
                return null;

            if (scheduleTaskActionContract is ScheduleTaskExeActionContract scheduleExeAction)
                return (ScheduleTaskExeAction) scheduleExeAction;
            // Reached for any contract subtype other than ScheduleTaskExeActionContract.
            throw FaultTools.InvalidContractData("Invalid Schedule Action contract");
        }

        public static explicit operator ScheduleTaskActionContract(ScheduleTaskAction scheduleTaskAction)
        {
            if (scheduleTaskAction == null)
                return null;

            if (scheduleTaskAction is ScheduleTaskExeAction scheduleExeAction)
                return (ScheduleTaskExeActionContract) scheduleExeAction;
            throw FaultTools.InvalidContractData("Invalid Schedule Action contract");
        }
    }

    public class ScheduleTaskExeAction : ScheduleTaskAction
    {
        /// <summary>
        /// Arguments are stored as given, with no check, so they may be null or empty.
        /// </summary>
        public ScheduleTaskExeAction(string arguments)
        {
            Arguments = arguments;
        }

        public string Arguments { get; }

        public static explicit operator ScheduleTaskExeAction(ScheduleTaskExeActionContract scheduleTaskExeActionContract)
        {
            if (scheduleTaskExeActionContract == null)
                return null;

            return new ScheduleTaskExeAction(scheduleTaskExeActionContract.Arguments);
        }

        public static explicit operator ScheduleTaskExeActionContract(ScheduleTaskExeAction scheduleTaskExeAction)
        {
            if (scheduleTaskExeAction == null)
                return null;

            return new ScheduleTaskExeActionContract
            {
                Arguments = scheduleTaskExeAction.Arguments
            };
        }
    }
}
