/*
 * Data contract holding a backup schedule's hourly period, weekday, day of month, start time and
 * optional end time.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.ImageStream
{
    [DataContract(Namespace = "schedules.example")]
    public class BackupSchedule
    {
        /// <summary>
        /// Has no DataMember attribute, so the data contract serializer leaves it out.
        /// </summary>
        public int ScheduleTypeId { get; set; }

        [DataMember]
        public int HourlyPeriod { get; set; }

        [DataMember]
        public DayOfWeek WeeklyDayOfWeek { get; set; }

        [DataMember]
        public int MonthlyDayNumber { get; set; }

        [DataMember]
        public DateTime StartTime { get; set; }

        [DataMember]
        public DateTime EndTime { get; set; }

        [DataMember]
        public bool EndTimeEnabled { get; set; }
    }
}
