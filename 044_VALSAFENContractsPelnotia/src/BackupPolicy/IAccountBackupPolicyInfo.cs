/*
 * Declares, as a contract only, the settable shape of a per-account backup policy: which content
 * categories to copy, file-type filters, a schedule, the run-as identity, the scanner mode and
 * email reporting, with state left to implementers.
 */
namespace VALSAFEN.Contracts.Pelnotia.BackupPolicy
{
    public interface IAccountBackupPolicyInfo
    {
        bool BackupCustom { get; set; }
        bool BackupDocuments { get; set; }
        bool BackupImages { get; set; }
        bool BackupMusic { get; set; }
        bool BackupVideo { get; set; }
        /// <summary>
        /// Held as one string, so how several file types are listed is left to implementers.
        /// </summary>
        string ExcludeFileTypes { get; set; }
        System.DateTime ScheduledEndTime { get; set; }
        bool UseEndTime { get; set; }
        string CustomFileTypes { get; set; }
        string EmailAddressToSendReportsTo { get; set; }
        string PolicyName { get; set; }
        string RunAsDomainAndLogin { get; set; }
        string RunAsPassword { get; set; }
        bool RunScheduledBackup { get; set; }
        bool RunWhenNotLoggedOn { get; set; }
        BackupPolicyScannerMode ScannerMode { get; set; }
        /// <summary>
        /// Byte-typed, so any value set here falls between 0 and 255.
        /// </summary>
        byte ScheduledDayOfTheMonth { get; set; }
        BackupPolicyDayOfTheWeek ScheduledDayOfTheWeek { get; set; }
        byte ScheduledHoursBetweenRuns { get; set; }
        System.DateTime ScheduledTime { get; set; }
        BackupPolicyScheduleType ScheduleType { get; set; }
        bool SendEmailReportAfterBackup { get; set; }
        bool UseSystemAccountForScanningUserPersonalFolders { get; set; }
    }
}
