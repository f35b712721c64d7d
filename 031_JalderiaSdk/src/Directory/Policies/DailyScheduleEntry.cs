using System;

using Jalderia.Common;
using Jalderia.Sdk.Tasks;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Represents daily schedule entry.
    /// </summary>
    public class DailyScheduleEntry : HourlyScheduleEntry
    {
        /// <summary>
        /// Create and initialize instance of DailyScheduleEntry.
        /// </summary>
        /// <param name="hours">Hours.</param>
        /// <param name="minutes">Minutes.</param>
        /// <param name="seconds">Seconds.</param>
        /// <param name="parameters">Task parameters.</param>
        public DailyScheduleEntry(int hours, int minutes, int seconds, TaskParams parameters)
        {
            // Each part is checked separately; 23, 59, 59 gives 23:59:59, the latest allowed time,
            // below the one-day limit.
            if (hours < 0 || hours > 23)
                throw new ArgumentOutOfRangeException("hours");

            if (minutes < 0 || minutes > 59)
                throw new ArgumentOutOfRangeException("minutes");

            if (seconds < 0 || seconds > 59)
                throw new ArgumentOutOfRangeException("seconds");

            // Time is set here directly, so the hourly constructor's checks are not reused.
            Time = new TimeSpan(hours, minutes, seconds);

            Parameters = parameters;
        }

        /// <summary>
        /// Create and initialize instance of DailyScheduleEntry.
        /// </summary>
        public DailyScheduleEntry()
        { }

        /// <summary>
        /// Gets hours
        /// </summary>
        public int Hours { get { return Time.Hours; } }
    }
}
