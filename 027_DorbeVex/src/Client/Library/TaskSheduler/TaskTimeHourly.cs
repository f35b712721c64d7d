/*
 * Describes a schedule that repeats every whole number of hours. It is rebuilt as a DailyTrigger
 * with a repeat interval, which CreateTaskTime reads back as hourly.
 */
using System;
using DorbeVex.Integration.Scheduler;
using DorbeVex.Common.Scheduler;

namespace DorbeVex.Client.Library.TaskSheduler
{
    public class TaskTimeHourly : TaskTimeBase
    {
        private readonly int hourInterval;

        public TaskTimeHourly(int hourInterval)
        {
            this.hourInterval = hourInterval;
        }

        public override Frequency TaskFrequency
        {
            get { return Frequency.Hourly;}
        }

        public int HourInterval
        {
            get { return hourInterval;}
        }

        public override string ToString()
        {
            return string.Format("Every {0} hours", hourInterval);
        }

        public override Trigger GetTrigger()
        {
            // The trigger starts at 08:00, lasts a full day and repeats every hourInterval*60
            // minutes. For 3 hours that is 180 minutes, and CreateTaskTime divides it back to 3.
            var t = new DailyTrigger(8, 0, 1);            
            t.DurationMinutes = 24*60;
            t.IntervalMinutes = hourInterval*60;
            return t;
        }

        public override string ToShortString()
        {
            return "Hourly";
        }

        /// <summary>
        /// Steps back one interval, so with 3 hours a run at 12:00 steps back to 09:00.
        /// </summary>
        protected override DateTime GetPrevRunTime(DateTime nextRunTime)
        {
            return nextRunTime.AddHours(-hourInterval);
        }
    }
}
