/*
 * Loads per-device settings from the server, checks them and writes them onto one account. Refresh
 * calls the abstract GetDeviceSettings. It raises a UserDeviceSettingsLoadException with a
 * distinct cause when the result reports failure or carries no settings. It then runs cache-limit
 * validation, cache-folder validation and application in that order, so the account is not
 * modified until both checks have passed. Each step runs inside its own logged operation, and
 * every error is raised through that operation.
 */
using System;
using Alphaleonis.Win32.Filesystem;

using VALSAFEN.Contracts.Pelnotia.Device;
using VALSAFEN.Contracts.Pelnotia.Errors;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Client.Library.Global;
using VALSAFEN.Client.Core.AccountManagement.User;
using CacheLevel = VALSAFEN.Client.Core.AccountManagement.CacheLevel;

namespace DorbeVex.Client.Library.Core
{
    public abstract class UserDeviceSettingsProviderBase : Operations.Logger.Logged
    {
        /// <summary>
        /// Set once in the constructor; every step reads and mutates this same account instance.
        /// </summary>
        private readonly Account _account;

        protected UserDeviceSettingsProviderBase(Account account)
        {
            this._account = Guard.AgainstNull(account, nameof(account));
        }

        /// <summary>
        /// Subclasses fetch the raw server result here. Refresh is the only caller shown, and it
        /// does all checking of what comes back.
        /// </summary>
        public abstract GetDeviceSettingsResult GetDeviceSettings();

        public Account Account
        {
            get { return this._account; }
        }

        public void Refresh()
        {
            using (var op = this.Operation(0L))
            {
                var result = this.GetDeviceSettings();
                // The result status is checked before DeviceSettings is read, so a failing
                // response is rejected even if it carries settings.
                if (!result.Result.IsSuccess())
                {
                    throw op.ErrorEx(new UserDeviceSettingsLoadException("Failed to load user device settings! " + result.Result.Description(),
                        UserDeviceSettingsLoadException.Causes.InvalidServerResponse));
                }

                var deviceSettings = result.DeviceSettings;
                if (deviceSettings == null)
                {
                    throw op.ErrorEx(new UserDeviceSettingsLoadException("Failed to load user device settings! No device settings",
                        UserDeviceSettingsLoadException.Causes.NoDeviceSettings));
                }

                // Both validations precede ApplySettings, so a bad value or an unusable folder
                // aborts the refresh before any account field is written.
                this.ValidateCacheSettings(deviceSettings);
                this.ValidateCachePathSettings(deviceSettings);
                this.ApplySettings(deviceSettings);
            }
        }

        private void ValidateCacheSettings(DeviceSettings deviceSettings)
        {
            using (var op = this.Operation(0L))
            {
                // The minimum must be zero or more and no larger than the maximum. For example,
                // min 100 with max 50 fails the second check, while min 0 with max 0 passes both.
                if (deviceSettings.IntelliCacheMinSizeMb < 0)
                {
                    throw op.ErrorEx(new UserDeviceSettingsLoadException(
                        $"Invalid device settings received from the server (IntelliCacheMinSizeMb = {deviceSettings.IntelliCacheMinSizeMb})",
                        UserDeviceSettingsLoadException.Causes.InvalidCacheSettings));
                }

                if (deviceSettings.IntelliCacheMinSizeMb > deviceSettings.IntelliCacheMaxSizeMb)
                {
                    throw op.ErrorEx(new UserDeviceSettingsLoadException(
                        $"Invalid device settings received from the server (IntelliCacheMinSizeMb = {deviceSettings.IntelliCacheMinSizeMb}, IntelliCacheMaxSizeMb = {deviceSettings.IntelliCacheMaxSizeMb})",
                        UserDeviceSettingsLoadException.Causes.InvalidCacheSettings));
                }

                var cachingLevel = deviceSettings.CachingLevel;
                // Only these three levels are accepted; any other numeric value of the enum fails
                // the refresh here.
                switch (cachingLevel)
                {
                    case DeviceCachingLevels.No:
                    case DeviceCachingLevels.IntelliCache:
                    case DeviceCachingLevels.FullLocalDeduplication:
                        break;
                    default:
                        throw op.ErrorEx(new UserDeviceSettingsLoadException(
                            $"Unknown caching level received from the server: {deviceSettings.CachingLevel}",
                            UserDeviceSettingsLoadException.Causes.InvalidCacheSettings));
                }
            }
        }

        private void ValidateCachePathSettings(DeviceSettings deviceSettings)
        {
            using (var op = this.Operation(0L))
            {
                if (string.IsNullOrEmpty(deviceSettings.CacheFolderPath))
                {
                    // don't try to set up the path, use the default instead
                    return;
                }

                try
                {
                    // The folder is expanded, made absolute and created now, so a path that cannot
                    // be resolved or created fails the refresh rather than failing later when the
                    // cache is used.
                    var path = Environment.ExpandEnvironmentVariables(deviceSettings.CacheFolderPath);
                    path = Path.GetFullPath(path);
                    Directory.CreateDirectory(path);
                }
                catch (Exception ex)
                {
                    throw op.ErrorEx(new UserDeviceSettingsLoadException(
                        "Failed to initialize user cache folder from DeviceSettings: " + deviceSettings.CacheFolderPath +
                        " (See inner exception for details).", UserDeviceSettingsLoadException.Causes.InvalidCachePathSettings, ex));
                }
            }
        }

        private void ApplySettings(DeviceSettings deviceSettings)
        {
            using (var op = this.Operation(0L))
            {
                var account = this.Account;
                // Maps the contract enum one to one onto the account-management CacheLevel. The
                // default branch repeats the guard from ValidateCacheSettings.
                switch (deviceSettings.CachingLevel)
                {
                    case DeviceCachingLevels.No:
                        account.CacheLevel = CacheLevel.No;
                        break;
                    case DeviceCachingLevels.IntelliCache:
                        account.CacheLevel = CacheLevel.IntelliCache;
                        break;
                    case DeviceCachingLevels.FullLocalDeduplication:
                        account.CacheLevel = CacheLevel.FullLocalDeduplication;
                        break;
                    default:
                        throw op.ErrorEx(new UserDeviceSettingsLoadException(
                            $"Unknown caching level received from the server: {deviceSettings.CachingLevel}",
                            UserDeviceSettingsLoadException.Causes.InvalidCacheSettings));
                }

                // Floor and ceiling take the minimum and maximum values already checked by
                // ValidateCacheSettings.
                Account.IntlCacheFloorThresholdInMb = deviceSettings.IntelliCacheMinSizeMb;
                Account.IntlCacheCeilingThresholdInMb = deviceSettings.IntelliCacheMaxSizeMb;

                // An empty path leaves the current folder setting unchanged. The stored value has
                // its environment variables expanded but is not made absolute, unlike the path
                // created during validation.
                if (!string.IsNullOrEmpty(deviceSettings.CacheFolderPath))
                {
                    ((VALSAFEN.Client.Core.IFilterSettings)Account.Settings).FolderCache = Environment.ExpandEnvironmentVariables(deviceSettings.CacheFolderPath);
                }

                try
                {
                    // The account is saved before its settings. If either save throws, the
                    // in-memory account already holds the new values, and the failure is reported
                    // with the CannotApply cause.
                    AccountRepository.Save(this.Account);
                    Account.Settings.Save();
                }
                catch (Exception ex)
                {
                    throw op.ErrorEx(new UserDeviceSettingsLoadException("Failed to save user device settings",
                        UserDeviceSettingsLoadException.Causes.CannotApply, ex));
                }
            }
        }
    }
}
