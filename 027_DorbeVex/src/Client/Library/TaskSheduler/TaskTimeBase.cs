/*
 * Turns a scheduler Trigger into a schedule object and counts how many runs fall inside a time
 * range. CreateTaskTime reads the trigger type and start fields and builds an hourly, daily,
 * weekly or monthly subclass. Each subclass gives its own display text, a way back to a Trigger,
 * and a one-period backward step in GetPrevRunTime. CountShouldOccurred uses only that backward
 * step.
 */
using System;
using DorbeVex.Integration.Scheduler;
using DorbeVex.Common.Scheduler;

namespace DorbeVex.Client.Library.TaskSheduler
{
    public abstract class TaskTimeBase
    {
        public abstract Frequency TaskFrequency { get; }
        public abstract Trigger GetTrigger();
        public abstract string ToShortString();
        protected abstract DateTime GetPrevRunTime(DateTime nextRunTime);

        /// <summary>
        /// Walks back from nextRunTime one period at a time and counts runs strictly after
        /// startTime. Daily example: next run at 10:00 on day 5 and start at 09:00 on day 2 counts
        /// day 4, day 3 and day 2, which gives 3.
        /// </summary>
        public int CountShouldOccurred(DateTime startTime, DateTime nextRunTime)
        {
            int result = 0;
            DateTime prevOccurred = GetPrevRunTime(nextRunTime);
            while (prevOccurred > startTime)
            {
                result++;
                prevOccurred = GetPrevRunTime(prevOccurred);
            }
            return result;
        }

        /// <summary>
        /// Any trigger type other than daily, weekly or monthly throws NotSupportedException.
        /// </summary>
        public static TaskTimeBase CreateTaskTime(Trigger trigger)
        {
            if (trigger.Type == TriggerType.ISTimeTypeDaily)
            {
                var dailyTrigger = (DailyTrigger)trigger;
                // A repeating interval marks the hourly form. Minutes are divided by 60 with
                // integer truncation, so 90 minutes becomes 1 hour; anything under an hour becomes 1 hour.
                if (dailyTrigger.IntervalMinutes > 0)
                {
                    return new TaskTimeHourly(Math.Max(1, dailyTrigger.IntervalMinutes / 60));
                }
                // Adds the start hour and minute to the begin date, so 8 and 30 give 08:30 on that
                // date.
                DateTime runTime = dailyTrigger.BeginDate + TimeSpan.FromHours(dailyTrigger.StartHour) +
                                   TimeSpan.FromMinutes(dailyTrigger.StartMinute);
                return new TaskTimeDaily(runTime, LStorage.Program.TimeFormat);
            }
            if (trigger.Type == TriggerType.ISTimeTypeWeekly)
            {
                var weeklyTrigger = (WeeklyTrigger)trigger;
                DateTime runTime = weeklyTrigger.BeginDate + TimeSpan.FromHours(weeklyTrigger.StartHour) +
                                   TimeSpan.FromMinutes(weeklyTrigger.StartMinute);
                return new TaskTimeWeekly(runTime, weeklyTrigger.WeekDays, weeklyTrigger.WeeksInterval);
            }
            if (trigger.Type == TriggerType.ISTimeTypeMonthly)
            {
                var monthlyTrigger = (MonthlyTrigger)trigger;
                DateTime runTime = monthlyTrigger.BeginDate + TimeSpan.FromHours(monthlyTrigger.StartHour) +
                                   TimeSpan.FromMinutes(monthlyTrigger.StartMinute);
                // Only the first entry of Days is kept. An empty array throws
                // IndexOutOfRangeException.
                return new TaskTimeMonthly(runTime, monthlyTrigger.Days[0]);
            }
            throw new NotSupportedException();
        }
    }
}
