/*
 * Speed cap settings: an on/off switch, a long limit named in kilobytes per second, an always-on
 * flag, and a from/to weekday range with a from/to time.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.BackupPolicy
{
    [DataContract]
    public class NetworkSpeedThrottling
    {
        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public long LimitKbs { get; set; }

        [DataMember]
        public bool AlwaysOn { get; set; }

        [DataMember]
        public BackupPolicyDayOfTheWeek DayOfWeekFrom { get; set; }

        [DataMember]
        public BackupPolicyDayOfTheWeek DayOfWeekTo { get; set; }

        /// <summary>
        /// TimeFrom and TimeTo are full DateTime values; nothing here restricts them to a time of
        /// day.
        /// </summary>
        [DataMember]
        public DateTime TimeFrom { get; set; }

        [DataMember]
        public DateTime TimeTo { get; set; }
    }
}
