/*
 * Describes a single run at a fixed date and time. It maps to a RunOnceTrigger.
 */
using System;
using DorbeVex.Integration.Scheduler;
using DorbeVex.Common.Scheduler;

namespace DorbeVex.Client.Library.TaskSheduler
{
    public class TaskTimeOnce : TaskTimeBase
    {

        private readonly DateTime _runDateTime;

        public TaskTimeOnce(DateTime runDateTime)
        {
            _runDateTime = runDateTime;
        }

        public override Frequency TaskFrequency
        {
            get { return Frequency.Once;}
        }

        public override Trigger GetTrigger()
        {
            var t = new RunOnceTrigger(_runDateTime);
            return t;
        }

        public override string ToString()
        {
            return string.Format("Run once at {0}", _runDateTime);
        }

        public override string ToShortString()
        {
            return "Run once";
        }

        protected override DateTime GetPrevRunTime(DateTime nextRunTime)
        {
            // No date is earlier than DateTime.MinValue. So the loop in CountShouldOccurred never
            // runs, and it gives 0 for a one-time schedule.
            return DateTime.MinValue;
        }
    }
}
