using System;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
	/// <summary>
	/// The general settings document: account, user, proxy, scheduler and application
	/// options plus the account's scheduled tasks.
	/// </summary>
    public class MigrationGeneralSettings : IMigrationSettingsDocument
    {
        /// <summary>
        /// Bump when the shape of this document changes so a reader can tell which layout it was
        /// written in; new instances start at this value.
        /// </summary>
        public const int CurrentFormatVersion = 1;

        public int FormatVersion { get; set; } = CurrentFormatVersion;

        /// <summary>
        /// Set by the collector from DateTime.UtcNow, so it is UTC regardless of the machine's time
        /// zone.
        /// </summary>
        public DateTime CollectedUtc { get; set; }

        public string SystemName { get; set; }

        public string ProductVersion { get; set; }

        public string Login { get; set; }

        /// <summary>
        /// Copied from the collector's constructor argument, or
        /// ApplicationSettings.PollRemotePolicy when none is given.
        /// </summary>
        public bool RemotePolicyPolled { get; set; }

        public MigrationAccountSettings Account { get; set; }

        public MigrationUserSettings User { get; set; }

        public MigrationProxySettings Proxy { get; set; }

        public MigrationSchedulerSettings Scheduler { get; set; }

        /// <summary>
        /// Only tasks whose name carries this document's login as a delimited field; empty, not
        /// null, when no tasks were given.
        /// </summary>
        public List<MigrationScheduleEntry> Schedules { get; set; }

        public MigrationApplicationSettings Application { get; set; }
    }

    /// <summary>
    /// Account-level options.
    /// </summary>
    public class MigrationAccountSettings
    {
        public string ReportEmail { get; set; }

        public bool SendEmailReport { get; set; }

        public AccountManagement.CacheLevel CacheLevel { get; set; }

        /// <summary>
        /// Copied as-is from the account's floor threshold in megabytes; the pair is not checked
        /// for floor below ceiling.
        /// </summary>
        public long IntelliCacheFloorMb { get; set; }

        public long IntelliCacheCeilingMb { get; set; }

        public bool LocalBackupEnabled { get; set; }

        public string LocalBackupDestinationFolder { get; set; }
    }

    /// <summary>
    /// Per-user options.
    /// </summary>
    public class MigrationUserSettings
    {
        public bool EnableSsl { get; set; }

        public MigrationThrottlingSettings Throttling { get; set; }

        public MigrationFileFilterSettings Filters { get; set; }

        public MigrationRetentionSettings Retention { get; set; }

        public MigrationFolderOverrides Folders { get; set; }
    }

    public class MigrationThrottlingSettings
    {
        public bool ThrottlingEnabled { get; set; }

        /// <summary>
        /// Daily volume cap in megabytes; kept whether or not ThrottlingEnabled is set.
        /// </summary>
        public long ThrottlingMbPerDay { get; set; }

        public bool SpeedThrottlingEnabled { get; set; }

        /// <summary>
        /// Rate cap in kilobytes per second; kept whether or not SpeedThrottlingEnabled is set.
        /// </summary>
        public long SpeedThrottlingKbPerSecond { get; set; }

        public bool ThrottleAlways { get; set; }

        public DayOfWeek ThrottleFromDay { get; set; }

        public DayOfWeek ThrottleToDay { get; set; }

        /// <summary>
        /// Time of day, converted from the user's millisecond count; for example 3,600,000 ms
        /// becomes 01:00:00.
        /// </summary>
        public TimeSpan ThrottleFrom { get; set; }

        public TimeSpan ThrottleTo { get; set; }
    }

    public class MigrationFileFilterSettings
    {
        public bool IncludeFilterEnabled { get; set; }

        public string IncludeFilesFilter { get; set; }

        public string IncludeFoldersFilter { get; set; }

        public bool ExcludeFilterEnabled { get; set; }

        public string ExcludeFilesFilter { get; set; }

        public string ExcludeFoldersFilter { get; set; }

        public bool ExcludeFilesOlderThanEnabled { get; set; }

        /// <summary>
        /// Null when the stored ticks are zero, negative or past DateTime.MaxValue, even if the
        /// flag above is on.
        /// </summary>
        public DateTime? ExcludeFilesOlderThan { get; set; }

        public bool ExcludeFilesLargerThanEnabled { get; set; }

        public long ExcludeFilesLargerThanMb { get; set; }

        public bool ExcludeFilesSmallerThanEnabled { get; set; }

        public long ExcludeFilesSmallerThanKb { get; set; }

        public bool BackupOstFiles { get; set; }
    }

    public class MigrationRetentionSettings
    {
        public bool RemoveUnchangedEnabled { get; set; }

        /// <summary>
        /// Nullable: copied straight from the user settings, where no value may be set.
        /// </summary>
        public int? RemoveUnchangedAfterDays { get; set; }

        public bool RemoveDeletedEnabled { get; set; }

        public int? RemoveDeletedAfterDays { get; set; }
    }

    public class MigrationFolderOverrides
    {
        public string Cache { get; set; }

        public string Temp { get; set; }

        public string Recovery { get; set; }

        public string LocalBackup { get; set; }
    }

    /// <summary>
    /// The Connection section - the proxy settings. Only whether credentials are set is
    /// recorded, never the credentials themselves.
    /// </summary>
    public class MigrationProxySettings
    {
        public bool Enabled { get; set; }

        public string Address { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// True only for a non-empty SecureUser; neither the user name nor a password is carried.
        /// </summary>
        public bool HasCredentials { get; set; }
    }

    /// <summary>
    /// The task-scheduler settings of the user (null when there are none).
    /// </summary>
    public class MigrationSchedulerSettings
    {
        public bool RunMissedTasks { get; set; }

        public bool WakePcToStartTasks { get; set; }

        public bool StartOnAcPowerOnly { get; set; }

        public bool PauseIfAcPowerLost { get; set; }
    }

    /// <summary>
    /// One scheduled task of the account.
    /// </summary>
    public class MigrationScheduleEntry
    {
        /// <summary>
        /// Unknown when the task names the login but matches none of the known naming patterns.
        /// </summary>
        public MigrationScheduleKind Kind { get; set; }

        /// <summary>
        /// Set from a case-insensitive "ForceFullBackup" suffix on the task name.
        /// </summary>
        public bool ForceFullBackup { get; set; }

        /// <summary>
        /// True when Task Scheduler runs the task as the account's user (not SYSTEM).
        /// </summary>
        public bool RunsAsUser { get; set; }

        /// <summary>
        /// The raw Task Scheduler LogonType of the task (e.g. Interactive, InteractiveTokenOrPassword).
        /// </summary>
        public string LogonType { get; set; }

        /// <summary>
        /// The triggers of the task - when it runs.
        /// </summary>
        public List<MigrationScheduleTrigger> Triggers { get; set; }
    }

    /// <summary>
    /// One Task Scheduler trigger, normalized - the frequency plus its window and
    /// timing values. Only the fields that carry a value are set.
    /// </summary>
    public class MigrationScheduleTrigger
    {
        /// <summary>
        /// The Task Scheduler trigger frequency, e.g. Daily, Weekly, AtLogon.
        /// </summary>
        public string Frequency { get; set; }

        /// <summary>
        /// The start date and time of the trigger.
        /// </summary>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// The time of day the schedule window closes.
        /// </summary>
        public TimeSpan? EndTime { get; set; }

        /// <summary>
        /// The hourly interval (trigger recurs every N hours).
        /// </summary>
        public int? HourInterval { get; set; }

        /// <summary>
        /// The daily interval (trigger recurs every N days).
        /// </summary>
        public int? DaysInterval { get; set; }

        /// <summary>
        /// The weekly interval (trigger recurs every N weeks).
        /// </summary>
        public int? WeeksInterval { get; set; }

        /// <summary>
        /// The days of the week the trigger fires on.
        /// </summary>
        public string DaysOfWeek { get; set; }

        /// <summary>
        /// The day of the month the trigger fires on.
        /// </summary>
        public int? DayOfMonth { get; set; }

        /// <summary>
        /// The months the trigger fires in.
        /// </summary>
        public string Months { get; set; }

        /// <summary>
        /// The random delay applied before the trigger fires.
        /// </summary>
        public TimeSpan? RandomDelay { get; set; }
    }

    /// <summary>
    /// The non-sensitive application options.
    /// </summary>
    public class MigrationApplicationSettings
    {
        public bool AutoLogin { get; set; }

        public bool SavePassword { get; set; }

        public string Locale { get; set; }

        public bool LocalBackupAvailable { get; set; }

        public bool SharedCacheEnabled { get; set; }

        public string SharedCachePath { get; set; }
    }
}
