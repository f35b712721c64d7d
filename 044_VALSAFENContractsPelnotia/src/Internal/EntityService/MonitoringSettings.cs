/*
 * Holds one entity's monitoring and email alert switches. These cover daily reports with their
 * addresses and time, error and warning mails, quota alerts in two variants, and backup failure,
 * not-run, too-long and hardware alerts.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class MonitoringSettings
    {
        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public bool SendDailyReports { get; set; }

        [DataMember]
        public string SendDailyReportsEmailAddress { get; set; }

        [DataMember]
        public bool SendDailyAccountsReport { get; set; }

        [DataMember]
        public string DailyAccountsReportEmail { get; set; }

        /// <summary>
        /// Kept as a string, so this type does not check the time format; whoever writes and reads
        /// it must agree on one.
        /// </summary>
        [DataMember]
        public string DailyAccountsReportTime { get; set; }

        [DataMember]
        public bool SendErrorsWarnigns { get; set; }

        [DataMember]
        public bool SendEmailQuotaAlmostOver { get; set; }

        [DataMember]
        public bool SendErrorOverQuota { get; set; }

        /// <summary>
        /// The Idr pair mirrors the two quota flags above as separate switches.
        /// </summary>
        [DataMember]
        public bool SendEmailQuotaAlmostOverIdr { get; set; }

        [DataMember]
        public bool SendErrorOverQuotaIdr { get; set; }

        [DataMember]
        public bool SendEmailOnBackupFileFails { get; set; }

        [DataMember]
        public bool SendEmailBackupNotRunThreeDays { get; set; }

        [DataMember]
        public bool SendEmailBackupTooLong { get; set; }

        [DataMember]
        public bool SendEmailBackupFails { get; set; }

        [DataMember]
        public bool SendEmailBackupNotRunSevenDays { get; set; }

        [DataMember]
        public bool SendEmailHardwareMonitoringAlerts { get; set; }
    }
}
