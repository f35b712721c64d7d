/*
 * Holds a policy's upload throttling settings: an enabled flag, a limit read together with its
 * UploadSpeedUnit, an always-on flag, and day-of-week and time ranges.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;

namespace VALSAFEN.Contracts.Pelnotia.Policy
{
    [DataContract(Namespace = "datavault.example")]
    public class NetworkSpeed
    {
        public bool Enabled { get; set; }
        public long Limit { get; set; }
        public UploadSpeedUnit LimitUnit { get; set; }
        public bool AlwaysOn { get; set; }
        public BackupPolicyDayOfTheWeek DayOfWeekFrom { get; set; }
        public BackupPolicyDayOfTheWeek DayOfWeekTo { get; set; }
        public DateTime TimeFrom { get; set; }
        public DateTime TimeTo { get; set; }
    }
}
