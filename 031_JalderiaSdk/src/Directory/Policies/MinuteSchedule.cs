/*
 * A periodic schedule with the MINUTLY period whose entries are MinuteScheduleEntry instances.
 */
using System;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Minute schedule.
    /// </summary>
    public class MinuteSchedule : PeriodicSchedule<MinuteScheduleEntry>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public MinuteSchedule()
            :base(Common.JalderiaSchedulePeriod.MINUTLY)
        {
        }

        /// <summary>
        /// Overrides the abstract PeriodicSchedule member with a fixed 60-minute span.
        /// </summary>
        internal override TimeSpan MaxEntryTime
        {
            get { return TimeSpan.FromMinutes(60.0); }
        }
    }
}
