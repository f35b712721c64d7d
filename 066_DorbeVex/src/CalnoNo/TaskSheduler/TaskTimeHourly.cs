/*
 * Describes a task that repeats every given number of hours. The interval is fixed at
 * construction. The scheduler trigger is a daily trigger that repeats at that interval across a
 * full day. The previous run is found by stepping one interval back from the next run.
 */
using System;

namespace CalnoNo.TaskSheduler
{
    #region TaskTimeHourly
    public class TaskTimeHourly : TaskTimeBase
    {
        private int _hourInterval;

        public TaskTimeHourly(int hourInterval)
        {
            _hourInterval = hourInterval;
        }

        public override Frequency TaskFrequency
        {
            get { return Frequency.Hourly; }
        }

        public int HourInterval
        {
            get
            {
                return _hourInterval;
            }
        }

        public override string ToString()
        {
            return string.Format(SR.TT_PROTECT_HOURLY, _hourInterval);
        }

        public override TaskScheduler.Trigger GetTrigger()
        {
            TaskScheduler.DailyTrigger trigger = new TaskScheduler.DailyTrigger(8, 0, 1);
            // 1440 minutes is 24 hours, so the repetition covers the whole day rather than
            // stopping after one firing.
            trigger.DurationMinutes = 1440;
            // Converts the interval to minutes, for example 3 hours becomes 180 minutes.
            trigger.IntervalMinutes = _hourInterval * 60;

            return trigger;
        }

        public override string ToShortString()
        {
            return "hourly";
        }

        protected override DateTime GetPrevRunTime(DateTime nextRunTime)
        {
            // Steps back one interval, for example a next run of 14:00 with an interval of 3 gives
            // 11:00.
            return nextRunTime.AddHours(-1 * _hourInterval);
        }
    }
    #endregion
}
