/*
 * Describes a single-run schedule: one stored date-time becomes a one-shot TimeTrigger for the
 * Task Scheduler library, a localized description, and a TaskTimeOnceContract and back through the
 * explicit conversions. It reports no end time and is always valid.
 */
using System;
using Trigger = Microsoft.Win32.TaskScheduler.Trigger;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Integration.Scheduler2.Properties;
using VALSAFEN.SDK.Contracts.Scheduling;

namespace VALSAFEN.Integration.Scheduler2.TaskTimes
{
    public sealed class TaskTimeOnce : TaskTimeBase
    {
        private readonly DateTime _runDateTime;

        public TaskTimeOnce(DateTime runDateTime)
        {
            // The value is passed through ToUnspecified before it is stored, so RunDateTime, the
            // trigger and the description all use that converted value.
            _runDateTime = runDateTime.ToUnspecified();
        }

        public DateTime RunDateTime
        {
            get { return _runDateTime; }
        }

        public override Frequency TaskFrequency
        {
            get { return Frequency.Once; }
        }

        public override Trigger GetTrigger()
        {
            // A TimeTrigger fires once at its start boundary; RandomDelay is copied from the base
            // class so any configured delay carries over to the trigger.
            return new TimeTrigger(_runDateTime)
            {
                RandomDelay = RandomDelay
            };
        }

        public override string ToString()
        {
            return string.Format(Resources.TaskTime_ProtectOnce, _runDateTime);
        }

        public override DateTime GetTaskEndTime()
        {
            return DateTime.MinValue;
        }

        public override bool IsValid
        {
            get { return true; }
        }

        private bool Equals(TaskTimeOnce other)
        {
            // Only hour and minute are compared, so 09:30 on two different days counts as equal;
            // the date and seconds are ignored.
            return _runDateTime.Hour.Equals(other._runDateTime.Hour) &&
                   _runDateTime.Minute.Equals(other._runDateTime.Minute);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((TaskTimeOnce)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same hour and minute that Equals compares, so equal instances hash alike;
            // unchecked keeps the multiply from throwing in a checked build.
            unchecked
            {
                return (_runDateTime.Hour.GetHashCode() * 397) ^ _runDateTime.Minute.GetHashCode();
            }
        }

        public static explicit operator TaskTimeOnceContract(TaskTimeOnce taskTimeOnce)
        {
            // A null instance converts to a null contract instead of throwing.
            if (taskTimeOnce == null)
            {
                return null;
            }
            return new TaskTimeOnceContract()
            {
                RunDateTime = taskTimeOnce.RunDateTime
            };
        }

        public static explicit operator TaskTimeOnce(TaskTimeOnceContract taskTimeOnceContract)
        {
            // Goes back through the constructor, so ToUnspecified is applied to the contract's
            // value again.
            return new TaskTimeOnce(taskTimeOnceContract.RunDateTime);
        }
    }
}
