/*
 * One account's backup policy as sent over the wire. It holds the file categories and custom types
 * to scan, an optional end time, and a schedule made of type, time, day of month or week and hours
 * between runs. It also holds run-as credentials, a report e-mail, include and exclude path sets,
 * per-type size limits, age, size and retention filters, network throttling and scanner filters.
 * No member is required, because IsRequired = false is also the default for a bare [DataMember].
 * Omitted nullable members therefore stay null, and omitted plain bools fall back to false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace VALSAFEN.Contracts.Pelnotia.BackupPolicy
{
    /// <summary>
    /// Serialized under the "dorbevex.com" contract namespace; changing it or any member
    /// name breaks existing clients that send or read this shape.
    /// </summary>
    [DataContract(Namespace = "dorbevex.com")]
    public class AccountBackupPolicyInfo
    {
        [DataMember]
        public string PolicyName { get; set; }

        [DataMember]
        public BackupPolicyScannerMode ScannerMode { get; set; }

        [DataMember]
        public bool BackupDocuments { get; set; }

        [DataMember]
        public bool BackupImages { get; set; } // JPEG, GIF, BMP, PNG, etc.

        [DataMember]
        public bool BackupMusic { get; set; } // WAV, AIFF, MIDI, MP3, OGG, CDA, WMA, RM

        [DataMember]
        public bool BackupVideo { get; set; } // AVI, MPEG, MP4, M4P, QT, MOV, WMV, ASF, RM

        [DataMember]
        public bool BackupCustom { get; set; }

        [DataMember]
        public string CustomFileTypes { get; set; }

        [DataMember]
        public string ExcludeFileTypes { get; set; }

        /// <summary>
        /// Paired with the UseEndTime flag; being non-nullable it is always written, as
        /// DateTime.MinValue when never set.
        /// </summary>
        [DataMember]
        public DateTime ScheduledEndTime { get; set; }

        [DataMember]
        public bool UseEndTime { get; set; }

        [DataMember]
        public bool RunScheduledBackup { get; set; }

        [DataMember]
        public bool RunWhenNotLoggedOn { get; set; }

        [DataMember]
        public BackupPolicyScheduleType ScheduleType { get; set; }

        [DataMember]
        public DateTime ScheduledTime { get; set; }

        /// <summary>
        /// A byte allows 0–255, and nothing here restricts the value to real calendar days.
        /// </summary>
        [DataMember]
        public byte ScheduledDayOfTheMonth { get; set; }

        [DataMember]
        public BackupPolicyDayOfTheWeek ScheduledDayOfTheWeek { get; set; }

        /// <summary>
        /// Byte range caps this at 255, so a gap longer than 255 hours cannot be expressed.
        /// </summary>
        [DataMember]
        public byte ScheduledHoursBetweenRuns { get; set; }

        [DataMember]
        public string RunAsDomainAndLogin { get; set; }

        [DataMember]
        public string RunAsPassword { get; set; }

        [DataMember]
        public bool SendEmailReportAfterBackup { get; set; }

        [DataMember]
        public string EmailAddressToSendReportsTo { get; set; }

        // custom scanner path filesystem objects
        [DataMember]
        public BackupPolicyCustomPathes ScannerCustomPathes { get; set; }

        /// <summary>
        /// Each entry bounds one file type by a minimum and a maximum, and each bound carries its
        /// own unit.
        /// </summary>
        [DataMember]
        public List<BackupPolicyFileSizeLimit> ScannerFileSizeLimits { get; set; }

        /// <summary>
        /// Same four include and exclude lists as ScannerCustomPathes, kept separately for the
        /// backup set.
        /// </summary>
        [DataMember]
        public BackupPolicyCustomPathes BackupSetCustomPathes { get; set; }

        //[Custom Filters for Backup]
        [DataMember(IsRequired = false)]
        public DateTime? ExcludeFilesOlderThanDate { get; set; }

        //[Custom Filters for Backup]
        [DataMember(IsRequired = false)]
        public long? ExcludeFilesLargerThanMb { get; set; }

        //[Custom Filters for Backup]
        [DataMember(IsRequired = false)]
        public long? ExcludeFilesSmallerThanKb { get; set; }

        /// <summary>
        /// Both day counts are nullable ints, so absence and zero stay distinct.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int? RemoveFilesAfterDays { get; set; }

        [DataMember(IsRequired = false)]
        public int? RemoveDeletedFilesAfterDays { get; set; }

        /// <summary>
        /// Plain bool marked optional: when the element is absent it deserializes as false.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool UseSystemAccountForScanningUserPersonalFolders { get; set; }
        
        [DataMember(IsRequired = false)]
        public NetworkUsageThrottling NetworkUsageThrottling { get; set; }

        [DataMember(IsRequired = false)]
        public NetworkSpeedThrottling NetworkSpeedThrottling { get; set; }

        /// <summary>
        /// Nullable bool with three states: null, true and false.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool ? LiveProtectWholeBackupSet { get; set; }

        /// <summary>
        /// This type and the two throttling types use the default, CLR-derived contract namespace
        /// rather than the explicit one on this class, so their inner elements are qualified
        /// differently.
        /// </summary>
        [DataMember(IsRequired = false)]
        public ScannerFileFilters ScannerFileFilters { get; set; }
    }
}
