/*
 * Declares the enums a backup policy uses for size units, file types, schedules, scanner and
 * filter modes, weekdays and the policy-fetch outcome, all under one shared XML namespace. With
 * DataContractSerializer, an enum marked with EnumMember and no Value travels as its member name,
 * so renaming a member changes the wire form. Adding or reordering members changes only the
 * numbers used in code. None of these enums sets explicit numbers, so each starts at zero in
 * declaration order.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.BackupPolicy
{
    [DataContract(Namespace = "dorbevex.com")]
    public enum BackupPolicySizeUnit
    {
        [EnumMember]
        B,
        [EnumMember]
        KB,
        [EnumMember]
        MB,
        [EnumMember]
        GB,
        [EnumMember]
        TB
    }

    [DataContract(Namespace = "dorbevex.com")]
    public enum BackupPolicyFileType
    {
        [EnumMember]
        Documents,
        [EnumMember]
        Images,
        [EnumMember]
        Music,
        [EnumMember]
        Video,
        [EnumMember]
        Custom
    }

    /// <summary>
    /// Runs from Monthly 0 down to Hourly 3, the reverse of BackupSetScheduleType (Hourly 1 to
    /// Monthly 4), so a numeric cast between the two gives the wrong frequency and a mapping must
    /// go by name.
    /// </summary>
    [DataContract(Namespace = "dorbevex.com")]
    public enum BackupPolicyScheduleType
    {
        [EnumMember]
        Monthly,
        [EnumMember]
        Weekly,
        [EnumMember]
        Daily,
        [EnumMember]
        Hourly
    }

    [DataContract(Namespace = "dorbevex.com")]
    public enum BackupPolicyScannerMode
    {
        [EnumMember]
        ScanAll,
        [EnumMember]
        ScanPersonal,
        [EnumMember]
        DontScan
    }

    [DataContract(Namespace = "dorbevex.com")]
    public enum ScannerFileFiltersMode
    {
        [EnumMember]
        None,
        [EnumMember]
        IncludeByWildcard,
        [EnumMember]
        ExcludeByWildCard,

        // Members the client uses that have no name above; the server's numbers for them
        // are not known, so they follow on.
        [EnumMember]
        IncludeItemsOnly,
        [EnumMember]
        ExcludeItems,
        [EnumMember]
        NodeScanLevel
    }

    /// <summary>
    /// Sunday is 0 and Saturday is 6, the same order as System.DayOfWeek, so a numeric cast lines
    /// up: DayOfWeek.Wednesday is 3, which is Wednesday here.
    /// </summary>
    [DataContract(Namespace = "dorbevex.com")]
    public enum BackupPolicyDayOfTheWeek
    {
        [EnumMember]
        Sunday,
        [EnumMember]
        Monday,
        [EnumMember]
        Tuesday,
        [EnumMember]
        Wednesday,
        [EnumMember]
        Thursday,
        [EnumMember]
        Friday,
        [EnumMember]
        Saturday
    }

    [DataContract(Namespace = "dorbevex.com")]
    public enum GetBackupPolicyResult
    {	
        [EnumMember]
        Success,	
        [EnumMember]
        InvalidInputParameters,	
        [EnumMember]
        InvalidUserNameOrPassword,	
        [EnumMember]
        UnexpectedError,

        // Members the client uses that have no name above; the server's numbers for them
        // are not known, so they follow on.
        [EnumMember]
        RemotePolicy
    }
}
