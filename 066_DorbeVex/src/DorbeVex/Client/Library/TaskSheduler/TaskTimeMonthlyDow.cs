using System;

using DorbeVex.Client.Library.Core.TaskSheduler;
using DorbeVex.Common;
using DorbeVex.Integration.Scheduler;

namespace DorbeVex.Client.Library.TaskSheduler
{
    /// <summary>
    /// Specific task scheduler for monthly protection on nth of a specified day
    /// </summary>
    public class TaskTimeMonthlyDow : TaskTimeBase
    {
        private DaysOfTheWeek daysOfWeek;
        private DateTime tIME;

        /// <summary>
        /// Creates a monthly task for the given start time and day of the week
        /// </summary>
        public TaskTimeMonthlyDow(DateTime startTime, DaysOfTheWeek dayOfWeek)
        {
            this.tIME = startTime;
            this.daysOfWeek = dayOfWeek;
        }

        /// <summary>
        /// Get the Task Type
        /// </summary>
        public override DorbeVex.Integration.Scheduler.Frequency TaskFrequency
        {
            get { return DorbeVex.Integration.Scheduler.Frequency.Monthly; }
        }

        /// <summary>
        /// Start time for the protection
        /// </summary>
        public DateTime StartTime
        {
            get { return this.tIME; }
        }

        public DaysOfTheWeek DayOfWeek
        {
            get { return this.daysOfWeek; }
        }

        /// <summary>
        /// Readable description of Start time.
        /// </summary>
        /// <returns>string containing the readable description</returns>
        public override string ToString()
        {
            // The day is written by the enum's own name, not a localized word. The time follows
            // the application time format.
            return string.Format(Resources.TaskTime_ProtectMonthly, daysOfWeek, tIME.ToString(ApplicationSettings.TimeFormat));
        }

        /// <summary>
        /// Get the trigger object class
        /// Trigger is the main part of a local sceduled task that executes a task
        /// </summary>
        /// <returns>a monthly dow trigger object</returns>
        public override DorbeVex.Integration.Scheduler.Trigger GetTrigger()
        {
            // Only hour and minute reach the trigger, so the date and seconds of the start time
            // are dropped. The week is always the first of the month.
            return new MonthlyDOWTrigger((short)tIME.Hour, (short)tIME.Minute, daysOfWeek, WhichWeek.First_Week_Of_Month);
        }

        /// <summary>
        /// Gets the task end time.
        /// </summary>
        /// <returns></returns>
        public override DateTime GetTaskEndTime()
        {
            // DateTime.MinValue stands for no end date, since this job never expires.
            return DateTime.MinValue;
        }

        /// <summary>
        /// Check the duration is valid
        /// </summary>
        public override bool IsValid
        {
            // Always valid, as there is no end date or duration to check.
            get { return true; }
        }
    }
}
