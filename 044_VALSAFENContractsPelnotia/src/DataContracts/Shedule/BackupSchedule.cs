/*
 * Describes a backup schedule, used by BareMetalSettings for both its incremental and its full
 * backups, with hourly, weekly and monthly fields and an optional end time.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Shedule
{
    using System;
    using System.Runtime.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class BackupSchedule
    {
        [DataMember(IsRequired = false)]
        public int ScheduleTypeId { get; set; }

        [DataMember]
        public int HourlyPeriod { get; set; }

        /// <summary>
        /// A DayOfWeek enum, with Sunday as 0, serialized by member name.
        /// </summary>
        [DataMember]
        public DayOfWeek WeeklyDayOfWeek { get; set; }

        [DataMember]
        public int MonthlyDayNumber { get; set; }

        [DataMember(IsRequired = false)]
        public int? MonthsFlagsInt { get; set; }

        [DataMember]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Always carries a value, DateTime.MinValue if never set, whatever EndTimeEnabled holds.
        /// </summary>
        [DataMember]
        public DateTime EndTime { get; set; }

        [DataMember]
        public bool EndTimeEnabled { get; set; }
    }
}
