/*
 * Holds one schedule entry of a backup policy: the schedule type, time, day of month, day of week
 * and hours between runs. Browsable and DisplayName only affect property-grid display, not
 * serialization.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;

namespace VALSAFEN.Contracts.Pelnotia.Policy
{
    [DataContract(Namespace = "datavault.example"), DisplayName("Schedule Settings")]
    public class BackupScheduleSettingsInfo
    {
        [DataMember]
        public BackupPolicyScheduleType ScheduleType { get; set; }
        [DataMember]
        public DateTime ScheduledTime { get; set; }
        [DataMember]
        public byte ScheduledDayOfTheMonth { get; set; }
        [DataMember]
        public BackupPolicyDayOfTheWeek ScheduledDayOfTheWeek { get; set; }
        [DataMember, Browsable(false)]
        public byte ScheduledHoursBetweenRuns { get; set; }
    }
}
