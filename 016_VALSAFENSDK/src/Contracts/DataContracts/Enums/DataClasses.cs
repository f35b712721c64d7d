/*
 * Declares the enumerations passed as data contracts for backup schedules, logging, caching,
 * conflict handling, security tiers, messages, logons, recovery items, session and backup states,
 * months, size units, install results, weekdays and backup faults. There are no methods or shared
 * state; only the numeric values and the contract names matter. Months, Weekday and
 * BackupScheduleTypes are bit sets, so one value can hold several choices. LogLvlContract builds
 * each level so that it contains the bits of every level below it.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;
using VALSAFEN.SDK.Contracts.Scheduling;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Enums
{
    [DataContract]
    [Flags]
    public enum BackupScheduleTypes
    {
        [EnumMember] None = 0,
        [EnumMember] Full = 1 << 0,
        [EnumMember] Incremental = 1 << 1,
        /// <summary>
        /// All, Both, FullAndIncremental and FullLocalRemoteDatalag all equal 3, so comparing any
        /// of them with == matches the others, and ToString on 3 may return any one of these names.
        /// </summary>
        All = Full | Incremental,
        // The names the client's schedulers use for All: Both (045), FullAndIncremental (the SDK engines),
        // FullLocalRemoteDatalag (045's BackupsetSweeper, removing every task of a backup set).
        Both = Full | Incremental,
        FullAndIncremental = Full | Incremental,
        FullLocalRemoteDatalag = Full | Incremental
    }

    [DataContract]
    public enum LogLvlContract : byte
    {
        [EnumMember] None = 0,
        /// <summary>
        /// Each level ORs in the level below, giving Fatal=1, Error=3, Warn=7, Info=15, Debug=31. A
        /// check such as (level &amp; Error) == Error is true for Error and every more verbose
        /// level. For example, Info is 15 and 15 &amp; 3 equals 3.
        /// </summary>
        [EnumMember] Fatal = 1 << 0,
        [EnumMember] Error = 1 << 1 | Fatal,
        [EnumMember] Warn = 1 << 2 | Error,
        [EnumMember] Info = 1 << 3 | Warn,
        [EnumMember] Debug = 1 << 4 | Info,
        /// <summary>
        /// Full is a second name for Debug (31), not a separate level.
        /// </summary>
        [EnumMember] Full = Debug
    }

    [DataContract]
    public enum CacheLevelContract : byte
    {
        /// <summary>
        /// With no explicit values, Intelligent is 0 and is therefore the default of an unset
        /// field.
        /// </summary>
        [EnumMember] Intelligent,
        [EnumMember] Always,
        [EnumMember] Never
    }

    [DataContract]
    public enum ConflictResolutionContract : byte
    {
        [EnumMember] Skip,
        [EnumMember] Override,
        [EnumMember] KeepAll,
    }

    [DataContract]
    public enum SecurityTypeContract : byte
    {
        [EnumMember] Regular,
        /// <summary>
        /// The Value argument changes the name sent over the wire, so these two members serialize
        /// as "Ultrasafe" and "UltrasafeMax", while UltraSafePrime serializes under its own name.
        /// </summary>
        [EnumMember(Value = "Ultrasafe")] UltraSafe,
        [EnumMember(Value = "UltrasafeMax")] UltraSafeMax,
        [EnumMember] UltraSafePrime,
    }

    [DataContract]
    public enum MessageTypeContract : byte
    {
        [EnumMember] Info,
        [EnumMember] Warning,
        [EnumMember] Notify,
        [EnumMember] Error,
        [EnumMember] File,
    }

    [DataContract]
    public enum LogonTypesContract
    {
        [EnumMember] None = 0,
        [EnumMember] Password = 1,
        [EnumMember] S4U = 2,
        [EnumMember] InteractiveToken = 3,
        [EnumMember] Group = 4,
        [EnumMember] ServiceAccount = 5,
        [EnumMember] InteractiveTokenOrPassword = 6,
    }

    [DataContract]
    public enum RecoveryItemsTypeContract : byte
    {
        [EnumMember] Files,
        [EnumMember] Folders,
        [EnumMember] Systems,
    }

    [DataContract]
    public enum SessionStateContract : byte
    {
        [EnumMember] Undefined,
        [EnumMember] Created,
        [EnumMember] Running,
        [EnumMember] Completed,
        [EnumMember] Canceled,
        [EnumMember] Failed,
        // The state of a job waiting behind the current one (045 SDK Jobs/Job).
        [EnumMember] InQueue
    }

    [DataContract]
    public enum BackupStatesContract
    {
        [EnumMember] Queued = 0,
        [EnumMember] Running,
        [EnumMember] Paused,
        [EnumMember] Cancelled,
    }

    [DataContract]
    [Flags]
    public enum Months
    {
        /// <summary>
        /// The month number n maps to bit 1 &lt;&lt; (n - 1), so March (3) is 4. The enum has no
        /// named zero value.
        /// </summary>
        [EnumMember] January = 1 << 0,
        [EnumMember] February = 1 << 1,
        [EnumMember] March = 1 << 2,
        [EnumMember] April = 1 << 3,
        [EnumMember] May = 1 << 4,
        [EnumMember] June = 1 << 5,
        [EnumMember] July = 1 << 6,
        [EnumMember] August = 1 << 7,
        [EnumMember] September = 1 << 8,
        [EnumMember] October = 1 << 9,
        [EnumMember] November = 1 << 10,
        [EnumMember] December = 1 << 11,
        /// <summary>
        /// The twelve bits combine to 0xFFF, which is 4095.
        /// </summary>
        [EnumMember] AllMonths = January | February | March | April | May | June | July | August | September | October | November | December,
    }

    [DataContract]
    public enum SizeUnitContract : byte
    {
        Bytes = 0,
        KB = 1,
        MB = 2,
        GB = 3,
        TB = 4,
        PB = 5
    }

    [DataContract]
    public enum HDMInstalledResults : byte
    {
        [EnumMember] Unknown = 0,
        [EnumMember] NotInstalled = 1,
        [EnumMember] ActualVersionInstalled = 2,
        [EnumMember] HasUpdate = 3,
        [EnumMember] InstallationStarted = 4,
    }
}
namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract][Flags]
    public enum Weekday: short
    {
        /// <summary>
        /// Bit 1 &lt;&lt; (int)DayOfWeek gives each day, because DayOfWeek.Sunday is 0. For
        /// example, Wednesday (3) maps to 0x8.
        /// </summary>
        [EnumMember] Sunday = 0x1,
        [EnumMember] Monday = 0x2,
        [EnumMember] Tuesday = 0x4,
        [EnumMember] Wednesday = 0x8,
        [EnumMember] Thursday = 0x10,
        [EnumMember] Friday = 0x20,
        [EnumMember] Saturday = 0x40,
        /// <summary>
        /// 0x7F is the seven day bits combined, 1 + 2 + 4 + 8 + 16 + 32 + 64.
        /// </summary>
        [EnumMember] AllDays = 0x7F,
    }
}
namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup
{
    /// <summary>
    /// The values are set explicitly, so they stay fixed whatever order the members are listed in.
    /// </summary>
    [DataContract]
    public enum BackupFaultReasonResultContract
    {
        /// <summary>
        /// No fault from any part of the backup
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Harmless fault that will not affect overall backup result, just an item in a fault message.
        /// </summary>
        [EnumMember]
        UnqualifiedFault = 1,

        /// <summary>
        /// If customer reached his assigned quota, then backup should fail with this details.
        /// </summary>
        [EnumMember]
        CantBackupDueToOverQuota = 2
    }
}
