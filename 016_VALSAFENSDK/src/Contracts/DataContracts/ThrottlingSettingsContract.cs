/*
 * Throttling configuration: a daily volume cap and a speed cap, each with its own enable flag,
 * plus a window set by days and times and an always-on switch.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class ThrottlingSettingsContract
    {
        [DataMember]
        public bool ThrottlingEnabled { get; set; }

        [DataMember]
        public long ThrottlingMbPerDay { get; set; }

        [DataMember]
        public bool SpeedThrottlingEnabled { get; set; }

        [DataMember]
        public long SpeedThrottlingKbPerSecond { get; set; }

        /// <summary>
        /// These use System.DayOfWeek, so Sunday is 0 and Saturday is 6.
        /// </summary>
        [DataMember]
        public DayOfWeek ThrottleFromDay { get; set; }

        [DataMember]
        public DayOfWeek ThrottleToDay { get; set; }

        [DataMember]
        public int ThrottleFromTime { get; set; }
        [DataMember]
        public int ThrottleToTime { get; set; }
        [DataMember]
        public bool ThrottleAlways { get; set; }
    }
}
