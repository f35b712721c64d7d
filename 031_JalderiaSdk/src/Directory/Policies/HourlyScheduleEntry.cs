using System;

using Jalderia.Common;
using Jalderia.Sdk.Tasks;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Represents hourly schedule entry.
    /// </summary>
    public class HourlyScheduleEntry : MinuteScheduleEntry
    {
        /// <summary>
        /// Create and initialize instance of HourlyScheduleEntry.
        /// </summary>
        /// <param name="minutes">Minutes.</param>
        /// <param name="seconds">Seconds.</param>
        /// <param name="parameters">Task parameters.</param>
        public HourlyScheduleEntry(int minutes, int seconds, TaskParams parameters)
        {
            // Minutes and seconds are each limited to 0..59, so Time always stays under one hour,
            // e.g. 59, 59 gives 00:59:59.
            if (minutes < 0 || minutes > 59)
                throw new ArgumentOutOfRangeException("minutes");

            if (seconds < 0 || seconds > 59)
                throw new ArgumentOutOfRangeException("seconds");

            // Hours are always zero for an hourly entry.
            Time = new TimeSpan(0, minutes, seconds);

            Parameters = parameters;
        }

        /// <summary>
        /// Create and initialize instance of HourlyScheduleEntry.
        /// </summary>
        public HourlyScheduleEntry()
        { }

        /// <summary>
        /// Gets minutes
        /// </summary>
        public int Minutes { get { return Time.Minutes; } }
    }
}
