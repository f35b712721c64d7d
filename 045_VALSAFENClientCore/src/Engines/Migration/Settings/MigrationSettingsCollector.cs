/*
 * Assembles a MigrationGeneralSettings document for one login and user. The constructor fixes the
 * shared sources once: proxy settings, application config, the remote-policy flag and the product
 * version, each falling back to its default when not given. Collect checks its arguments and
 * stamps the document with the current UTC time. It then fills each section through a private
 * mapper: the account and user mappers read only the settings passed in, while the proxy and
 * application mappers read the sources held by the constructor. The scheduled tasks go to
 * MigrationSchedules.For. Proxy credentials are reduced to a yes/no flag.
 */
using System;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.TaskScheduler;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Integration.Scheduler2.Settings;

namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
    /// <summary>
    /// Builds the general settings document out of the account and user settings, the
    /// proxy settings, the application config and the account's scheduled tasks.
    /// </summary>
    public class MigrationSettingsCollector
    {
        /// <summary>
        /// The four sources are captured at construction, so every Collect call on one instance
        /// reads the same proxy settings, config, poll flag and version.
        /// </summary>
        private readonly InternetSettings _internet;
        private readonly Config _config;
        private readonly bool _remotePolicyPolled;
        private readonly string _productVersion;

        /// <param name="internet">The proxy/connection settings (default: their instance).</param>
        /// <param name="config">The application-wide settings (default: their instance).</param>
        /// <param name="remotePolicyPolled">
        /// Whether the remote policy is polled (default: <see cref="ApplicationSettings.PollRemotePolicy"/>).
        /// </param>
        /// <param name="productVersion">The running product version (default: <see cref="ApplicationSettings.Version"/>).</param>
        public MigrationSettingsCollector(InternetSettings internet = null, Config config = null, bool? remotePolicyPolled = null, string productVersion = null)
        {
            // Only a null argument falls back to the default. The nullable bool lets a caller pass
            // false explicitly, which is different from passing nothing.
            _internet = internet ?? InternetSettings.Instance;
            _config = config ?? Config.Instance;
            _remotePolicyPolled = remotePolicyPolled ?? ApplicationSettings.PollRemotePolicy;
            // The version is turned into text once here, not on each Collect call.
            _productVersion = productVersion ?? ApplicationSettings.Version.ToString();
        }

        /// <summary>
        /// The general settings of the given account and user.
        /// </summary>
        /// <param name="login">The account login (names the schedule tasks to collect).</param>
        /// <param name="systemName">The machine's system name.</param>
        /// <param name="account">The account the settings belong to.</param>
        /// <param name="user">The user the settings belong to.</param>
        /// <param name="schedules">The Task Scheduler tasks of the account (default: none).</param>
        public MigrationGeneralSettings Collect(string login, string systemName, IAccountSettings account, IUserSettings user, IEnumerable<ScheduleTask> schedules = null)
        {
            Guard.AgainstNullOrEmpty(login, nameof(login));
            Guard.AgainstNullOrEmpty(systemName, nameof(systemName));
            Guard.AgainstNull(account, nameof(account));
            Guard.AgainstNull(user, nameof(user));

            // CollectedUtc records when this call ran. A null schedules argument ends up as an
            // empty Schedules list because MigrationSchedules.For returns one.
            return new MigrationGeneralSettings
            {
                CollectedUtc = System.DateTime.UtcNow,
                SystemName = systemName,
                ProductVersion = _productVersion,
                Login = login,
                RemotePolicyPolled = _remotePolicyPolled,
                Account = FromAccount(account),
                User = FromUserSettings(user),
                Proxy = FromInternetSettings(),
                Scheduler = FromSchedulingSettings(user),
                Schedules = MigrationSchedules.For(login, schedules),
                Application = FromConfig()
            };
        }

        private static MigrationAccountSettings FromAccount(IAccountSettings account)
        {
			// A direct field-by-field copy; the two cache thresholds keep their megabyte values
			// unchanged.
			return new MigrationAccountSettings
			{
				ReportEmail = account.Email,
				SendEmailReport = account.SendEmailReport,
				CacheLevel = account.CacheLevel,
				IntelliCacheFloorMb = account.IntlCacheFloorThresholdInMb,
				IntelliCacheCeilingMb = account.IntlCacheCeilingThresholdInMb,
				LocalBackupEnabled = account.IsLocalBackupOn,
				LocalBackupDestinationFolder = account.LocalBackupDestinationFolder
			};
        }

        private static MigrationUserSettings FromUserSettings(IUserSettings user)
        {
            // The retention day counts are nullable and copied as they are, apart from their
            // enabled flags, so a disabled rule can still carry a day count.
            return new MigrationUserSettings
            {
                EnableSsl = user.EnableSSL,
                Throttling = FromThrottlingSettings(user),
                Filters = FromFilterSettings(user),
                Retention = new MigrationRetentionSettings
                {
                    RemoveUnchangedEnabled = user.FileFolderRemoveUnchangedEnabled,
                    RemoveUnchangedAfterDays = user.RemoveUnchangedFilesAfterDays,
                    RemoveDeletedEnabled = user.FileFolderRemoveDeletedEnabled,
                    RemoveDeletedAfterDays = user.RemoveDeletedFilesAfterDays
                },
                Folders = new MigrationFolderOverrides
                {
                    Cache = user.FolderCache,
                    Temp = user.FolderTemp,
                    Recovery = user.FolderRecovery,
                    LocalBackup = user.FolderLocalBackup
                }
            };
        }

        private static MigrationThrottlingSettings FromThrottlingSettings(IUserSettings user)
        {
            // The user settings hold the throttle window bounds as milliseconds. For example,
            // 32,400,000 ms becomes 09:00:00.
            return new MigrationThrottlingSettings
            {
                ThrottlingEnabled = user.ThrottlingEnabled,
                ThrottlingMbPerDay = user.ThrottlingMbPerDay,
                SpeedThrottlingEnabled = user.SpeedThrottlingEnabled,
                SpeedThrottlingKbPerSecond = user.SpeedThrottlingKbPerSecond,
                ThrottleAlways = user.ThrottleAlways,
                ThrottleFromDay = user.ThrottleFromDay,
                ThrottleToDay = user.ThrottleToDay,
                ThrottleFrom = System.TimeSpan.FromMilliseconds(user.ThrottleFromTime),
                ThrottleTo = System.TimeSpan.FromMilliseconds(user.ThrottleToTime)
            };
        }

        private static MigrationFileFilterSettings FromFilterSettings(IUserSettings user)
        {
            // The older-than date comes from stored ticks via ToDate, while its enabled flag is
            // copied separately, so a disabled filter may still carry a date or null.
            return new MigrationFileFilterSettings
            {
                IncludeFilterEnabled = user.IncludeFilterEnabled,
                IncludeFilesFilter = user.IncludeFilesFilter,
                IncludeFoldersFilter = user.IncludeFoldersFilter,

                ExcludeFilterEnabled = user.ExcludeFilterEnabled,
                ExcludeFilesFilter = user.ExcludeFilesFilter,
                ExcludeFoldersFilter = user.ExcludeFoldersFilter,

                ExcludeFilesOlderThanEnabled = user.ExcludeFilesOlderThanDateTicksEnabled,
                ExcludeFilesOlderThan = ToDate(user.ExcludeFilesOlderThanDateTicks),

                ExcludeFilesLargerThanEnabled = user.ExcludeFilesLargerThanMbEnabled,
                ExcludeFilesLargerThanMb = user.ExcludeFilesLargerThanMb,

                ExcludeFilesSmallerThanEnabled = user.ExcludeFilesSmallerThanKbEnabled,
                ExcludeFilesSmallerThanKb = user.ExcludeFilesSmallerThanKb,

                BackupOstFiles = user.BackupOstFiles
            };
        }

        /// <summary>
        /// The proxy the client connects through. Only whether credentials are set is
        /// recorded.
        /// </summary>
        private MigrationProxySettings FromInternetSettings()
        {
            // HasCredentials is true only when SecureUser is non-null and has a positive Length;
            // SecureUser itself is not copied into the document.
            return new MigrationProxySettings
            {
                Enabled = _internet.ProxyEnable,
                Address = _internet.Address,
                Port = _internet.Port,
                HasCredentials = _internet.SecureUser != null && _internet.SecureUser.Length > 0
            };
        }

        /// <summary>
        /// The user's scheduling settings; null when there are none.
        /// </summary>
        private static MigrationSchedulerSettings FromSchedulingSettings(IUserSettings user)
        {
            ISchedulingSettings _settings = user.SchedulingSettings;

            // With no scheduling settings the whole Scheduler section is null rather than a block
            // of false flags.
            if (_settings == null)
            {
                return null;
            }

            return new MigrationSchedulerSettings
            {
                RunMissedTasks = _settings.RunMissedTasks,
                WakePcToStartTasks = _settings.WakePCToStartTasks,
                StartOnAcPowerOnly = _settings.StartOnACPowerOnly,
                PauseIfAcPowerLost = _settings.PauseIfACPowerLost
            };
        }

        /// <summary>
        /// The non-sensitive application options (auto/remember login, locale, local
        /// backup, shared cache).
        /// </summary>
        private MigrationApplicationSettings FromConfig()
        {
            // The shared cache settings are read once. When they are null, SharedCacheEnabled is
            // false and SharedCachePath is null.
            VALSAFEN.Client.Core.Settings.SharedCacheSettings _sharedCache = _config.SharedCacheSettings;

            return new MigrationApplicationSettings
            {
                AutoLogin = _config.AutoLogin,
                SavePassword = _config.SavePassword,
                Locale = _config.CurrentLocale,
                LocalBackupAvailable = _config.LocalBackupEnabled,
                SharedCacheEnabled = _sharedCache != null && _sharedCache.Enabled,
                SharedCachePath = _sharedCache?.CachePath
            };
        }

        /// <summary>
        /// Ticks of 0 or less, or beyond the largest date, mean "never set".
        /// </summary>
        private static System.DateTime? ToDate(long ticks)
        {
            // The upper bound matters because the DateTime constructor throws
            // ArgumentOutOfRangeException for ticks past DateTime.MaxValue.Ticks. For example, 0
            // or -5 gives null, and MaxValue.Ticks itself is accepted.
            return ticks > 0 && ticks <= System.DateTime.MaxValue.Ticks ? new System.DateTime(ticks) : (System.DateTime?)null;
        }
    }
}
