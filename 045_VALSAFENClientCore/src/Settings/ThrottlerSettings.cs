/*
 * Plain mutable implementation of IThrottlerSettings with no defaults or checks.
 */
using System;

namespace VALSAFEN.Client.Core.Settings
{
    public class ThrottlerSettings : IThrottlerSettings
    {
        public bool ThrottleAlways { get; set; }
        public DayOfWeek ThrottleFromDay { get; set; }
        public DayOfWeek ThrottleToDay { get; set; }
        public int ThrottleFromTime { get; set; }
        public int ThrottleToTime { get; set; }

        public bool ThrottlingEnabled { get; set; }
        public long ThrottlingMbPerDay { get; set; }
        public bool SpeedThrottlingEnabled { get; set; }

        /// <summary>
        /// Read by SpeedThrottlingBytesPerSecond as value × 1024 / 8, so 8 gives 1024 bytes per
        /// second.
        /// </summary>
        public long SpeedThrottlingKbPerSecond { get; set; } 
    }
}
