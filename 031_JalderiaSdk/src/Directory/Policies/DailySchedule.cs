using System;

using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Represents daily schedule.
    /// </summary>
    public class DailySchedule : PeriodicSchedule<DailyScheduleEntry>
    {
        /// <summary>
        /// Create and initialize instance of DailySchedule.
        /// </summary>
        public DailySchedule() : base(JalderiaSchedulePeriod.Daily)
        {
        }

        /// <summary> Gets maximal schedule entry time. </summary>
        internal override TimeSpan MaxEntryTime
        {
            // Daily entries are limited to one day.
            get { return TimeSpan.FromDays(1); }
        }
    }
}
