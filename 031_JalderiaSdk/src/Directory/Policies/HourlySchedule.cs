using System;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Hourly schedule object, describes hourly schedule for system activities 
    /// </summary>
    public class HourlySchedule : PeriodicSchedule<HourlyScheduleEntry>
    {
        /// <summary>
        /// Initializes new instance of hourly schedule object
        /// </summary>
        public HourlySchedule()
            : base(JalderiaSchedulePeriod.Hour)
        {
        }

        /// <summary>
        /// Gets maximal length of the hourly schedule item
        /// </summary>
        internal override TimeSpan MaxEntryTime
        {
            // A single entry in an hourly schedule can last at most one hour.
            get
            {
                return TimeSpan.FromHours(1);
            }
        }
    }
}
