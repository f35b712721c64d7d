using System;

namespace VALSAFEN.Client.Core
{
    public interface IThrottlerSettings
    {
        /// <summary>
        /// Begins from
        /// </summary>
        DayOfWeek ThrottleFromDay { get; set; }

        /// <summary>
        /// The From and To days mark a weekly window, and the times mark the daily one inside it.
        /// </summary>
        DayOfWeek ThrottleToDay { get; set; }

        int ThrottleFromTime { get; set; }

        int ThrottleToTime { get; set; }
        /// <summary>
        /// When true, throttling applies at all times and the day and time window is not used.
        /// </summary>
        bool ThrottleAlways { get; set; }
        bool ThrottlingEnabled { get; set; }

        /// <summary>
        /// A daily volume cap in megabytes, separate from the per-second speed cap in kilobits.
        /// </summary>
        long ThrottlingMbPerDay { get; set; }
        bool SpeedThrottlingEnabled { get; set; }

        long SpeedThrottlingKbPerSecond { get; set; }
    }
}
