/*
 * Describes a schedule that runs every day at a fixed time. Once built, its state never changes.
 * It turns back into a DailyTrigger with the same hour and minute. It steps back one day at a time
 * for CountShouldOccurred.
 */
using System;
using DorbeVex.Integration.Scheduler;
using DorbeVex.Common.Scheduler;


namespace DorbeVex.Client.Library.TaskSheduler
{
    public class TaskTimeDaily : TaskTimeBase
    {
        /// <summary>
        /// The day interval is always this constant, because no constructor accepts another value.
        /// </summary>
        private const int everyDayInterval = 1;
        private readonly short daysInterval;
        private readonly string timeFormat;
        private DateTime startTime;

        public TaskTimeDaily(DateTime startTime, string timeFormat)
        {
            // A null or empty format is rejected here, because ToString passes the format to
            // DateTime.ToString.
            if (string.IsNullOrEmpty(timeFormat))
            {
                throw new ArgumentNullException("timeFormat");
            }
            daysInterval = everyDayInterval;
            this.startTime = startTime;
            this.timeFormat = timeFormat;
        }

        public override Frequency TaskFrequency
        {
            get { return Frequency.Daily; }
        }

        public DateTime StartTime
        {
            get { return startTime; }
        }

        public short DaysInterval
        {
            get { return daysInterval; }
        }

        public override string ToString()
        {
            return string.Format("Every day at {0}", startTime.ToString(timeFormat));
        }

        public override Trigger GetTrigger()
        {
            // Only the hour and minute of startTime go into the trigger. Its date is dropped.
            return new DailyTrigger((short) startTime.Hour, (short) startTime.Minute, daysInterval);
        }

        public override string ToShortString()
        {
            return "Daily";
        }

        /// <summary>
        /// The start 10:00 on day 5 becomes 10:00 on day 4.
        /// </summary>
        protected override DateTime GetPrevRunTime(DateTime nextRunTime)
        {
            return nextRunTime.AddDays(-daysInterval);
        }
    }
}
