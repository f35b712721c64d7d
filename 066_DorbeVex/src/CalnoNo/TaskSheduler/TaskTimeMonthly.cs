/*
 * Describes a task that runs once a month on one day of the month, at the time of day taken from a
 * start time. The trigger is built from that time and that single day. The previous run is
 * computed as exactly one calendar month before the next run.
 */
using System;
using VALSAFENTools;

namespace CalnoNo.TaskSheduler
{
    #region TaskTimeMonthly
    public class TaskTimeMonthly : TaskTimeBase
    {
        private int _dayOfMonth;
        private DateTime _startTime;

        public TaskTimeMonthly(DateTime startTime, int dayOfMonth)
        {
            _startTime = startTime;
            _dayOfMonth = dayOfMonth;
        }

        public override Frequency TaskFrequency
        {
            get { return Frequency.Monthly; }
        }

        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
        }

        public int DayOfMonth
        {
            get
            {
                return _dayOfMonth;
            }
        }

        public override string ToString()
        {
            // The start time is shown using the application's configured time format.
            return string.Format(SR.TT_PROTECT_MONTHLY, _dayOfMonth, _startTime.ToString(AppSettings.TimeFormat));
        }

        public override TaskScheduler.Trigger GetTrigger()
        {
            // Only the hour and minute of the start time reach the trigger, so its date and
            // seconds are ignored.
            short sh = (short)_startTime.Hour;
            short sm = (short)_startTime.Minute;

            // Only one day is passed, so the task runs once per month.
            TaskScheduler.MonthlyTrigger trigger = new TaskScheduler.MonthlyTrigger(sh, sm, new int[] { _dayOfMonth });

            return trigger;
        }

        public override string ToShortString()
        {
            return "monthly";
        }

        protected override DateTime GetPrevRunTime(DateTime nextRunTime)
        {
            // AddMonths clamps to the last valid day, so a next run on 31 March gives 28 or 29
            // February.
            return nextRunTime.AddMonths(-1);
        }
    }
    #endregion
}
