/*
 * Describes a schedule that runs once a month on one day at a set time. It turns back into a
 * MonthlyTrigger with a single day. It steps back one calendar month at a time for counting.
 */
using System;
using DorbeVex.Integration.Scheduler;
using DorbeVex.Common.Scheduler;

namespace DorbeVex.Client.Library.TaskSheduler
{
    public class TaskTimeMonthly : TaskTimeBase
    {
        private readonly int _dayOfMonth;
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
           get { return _startTime; }
        }

        public int DayOfMonth
        {
            get { return _dayOfMonth; }
        }

        public override string ToString()
        {
            // startTime is formatted with the current culture's default DateTime pattern.
            return string.Format("Every {0} day of month at {1}", _dayOfMonth, _startTime);
        }

        public override Trigger GetTrigger()
        {
            // The day goes into a one-element array, matching CreateTaskTime, which reads only
            // Days[0].
            return new MonthlyTrigger((short)_startTime.Hour, (short)_startTime.Minute,
                new int[] {_dayOfMonth});
        }

        public override string ToShortString()
        {
            return "Monthly";
        }

        /// <summary>
        /// AddMonths clamps to the month's last day. So 31 March steps back to the end of February,
        /// and later steps stay on that shorter day.
        /// </summary>
        protected override DateTime GetPrevRunTime(DateTime nextRunTime)
        {
            return nextRunTime.AddMonths(-1);
        }
    }
}
