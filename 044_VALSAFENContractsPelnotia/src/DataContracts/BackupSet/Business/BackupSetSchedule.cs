/*
 * Describes when a backup set runs; ScheduleType is required, and the nullable hourly, weekly and
 * monthly fields carry the parameters.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class BackupSetSchedule
    {
        [DataMember(IsRequired = true)]
        public BackupSetScheduleType ScheduleType { get; set; }

        [DataMember]
        public int? HourlyEvery { get; set; }

        [DataMember]
        public int? WeeklyDayOfWeekNumber { get; set; }

        [DataMember]
        public int? MonthlyDayNumber { get; set; }

        [DataMember]
        public DateTime BackupStartTimeUtc { get; set; }

        /// <summary>
        /// BackupEndTimeUtc is nullable, so it can be null even when this flag is true; nothing
        /// here ties the two together.
        /// </summary>
        [DataMember]
        public bool IsUseEndTime { get; set; }

        [DataMember]
        public DateTime? BackupEndTimeUtc { get; set; }
    }
}
