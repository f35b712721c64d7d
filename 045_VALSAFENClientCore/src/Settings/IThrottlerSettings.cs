using System;

namespace VALSAFEN.Client.Core.Settings
{
    public interface IThrottlerSettings
    {
        /// <summary>
        /// Day and time bounds set the throttle window unless ThrottleAlways is true.
        /// </summary>
        DayOfWeek ThrottleFromDay { get; set; }

        DayOfWeek ThrottleToDay { get; set; }

        int ThrottleFromTime { get; set; }

        int ThrottleToTime { get; set; }

        bool ThrottleAlways { get; set; }

        bool ThrottlingEnabled { get; set; }

        /// <summary>
        /// Daily volume cap in megabytes, used when ThrottlingEnabled is set.
        /// </summary>
        long ThrottlingMbPerDay { get; set; }

        bool SpeedThrottlingEnabled { get; set; }

        /// <summary>
        /// Rate cap in kilobits per second, used when SpeedThrottlingEnabled is set.
        /// </summary>
        long SpeedThrottlingKbPerSecond { get; set; }
    }
}
