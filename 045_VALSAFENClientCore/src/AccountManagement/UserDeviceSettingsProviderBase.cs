/*
 * Loads device settings from a source chosen by the subclass, checks them and writes them into an
 * Account. Refresh calls GetDeviceSettings and rejects a failed result or missing settings. It
 * then checks the cache sizes and caching level and makes sure any cache folder can be created.
 * Only after that does it copy the values into the account and save it. Every rejection is thrown
 * as UserDeviceSettingsLoadException with a cause code, which separates a bad server response from
 * bad cache values or a failed save. No account field changes until all checks pass.
 */
using System;
using Alphaleonis.Win32.Filesystem;
using Operations;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Exceptions;
using DorbeVex.Client.Library.Exceptions;
using VALSAFEN.Contracts.Pelnotia.Device;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.Client.Core.AccountManagement
{
    public abstract class UserDeviceSettingsProviderBase : Logged
    {
        protected UserDeviceSettingsProviderBase(Account account)
        {
            // A null account throws here, so Account is never null afterwards.
            Account = Guard.AgainstNull(account, nameof(account));            
        }

        public Account Account { get; }

        public void Refresh()
        {
            using (var op = this.Operation())
            {
                var result = GetDeviceSettings();
                // The server's result code is checked before DeviceSettings is read, and a failure
                // carries the server's description.
                if (!result.Result.IsSuccess())
                {
                    throw op.ErrorEx(new UserDeviceSettingsLoadException($"An error occurred while refreshing the User Device Settings. Server response: {result.Result.Description()}",
                            UserDeviceSettingsLoadException.Causes.InvalidServerResponse));
                }

                var deviceSettings = result.DeviceSettings;
                if (deviceSettings == null)
                {
                    throw op.ErrorEx(new UserDeviceSettingsLoadException($"An error occurred while refreshing the User Device Settings. No Device Settings.",
                            UserDeviceSettingsLoadException.Causes.NoDeviceSettings));
                }

                // Both checks run before Apply, so an invalid response leaves the account
                // untouched. A valid cache folder may already have been created by then.
                ValidateCachingOptions(deviceSettings);
                ValidateCacheFolder(deviceSettings);

                Apply(deviceSettings);
            }
        }

        public abstract GetDeviceSettingsResult GetDeviceSettings();

        /// <summary>
        /// Requires a minimum of at least 0, a minimum no greater than the maximum, and one of
        /// three known levels. Together these imply the maximum is also at least 0. For example,
        /// min 200 with max 100 fails, while min 0 with max 0 passes.
        /// </summary>
        void ValidateCachingOptions(DeviceSettings deviceSettings)
        {
            using (var op = this.Operation())
            {
                if (deviceSettings.IntelliCacheMinSizeMb < 0)
                {
                    throw op.ErrorEx(new UserDeviceSettingsLoadException($"An error occurred while refreshing the User Device Settings. Invalid MinSize: {deviceSettings.IntelliCacheMinSizeMb}",
                        UserDeviceSettingsLoadException.Causes.InvalidCacheSettings));
                }

                if (deviceSettings.IntelliCacheMinSizeMb > deviceSettings.IntelliCacheMaxSizeMb)
                {
                    throw op.ErrorEx(new UserDeviceSettingsLoadException($"An error occurred while refreshing the User Device Settings. MinSize {deviceSettings.IntelliCacheMinSizeMb} bigger than MaxSize {deviceSettings.IntelliCacheMaxSizeMb}",
                        UserDeviceSettingsLoadException.Causes.InvalidCacheSettings));
                }

                switch (deviceSettings.CachingLevel)
                {
                    case DeviceCachingLevels.IntelliCache:
                    case DeviceCachingLevels.AlwaysActive:
                    case DeviceCachingLevels.NeverUseIntelliCache:
                        break; // ok, known level

                    default:
                        throw op.ErrorEx(new UserDeviceSettingsLoadException($"An error occurred while refreshing the User Device Settings. Unknown CachingLevel: {deviceSettings.CachingLevel}",
                            UserDeviceSettingsLoadException.Causes.InvalidCacheSettings));
                }
            }
        }

        /// <summary>
        /// An empty path is accepted and later leaves the account's folder unchanged. Otherwise
        /// environment variables are expanded, the result is resolved to a full path and the
        /// directory is created. If creation fails, the original exception is kept as the inner
        /// exception.
        /// </summary>
        void ValidateCacheFolder(DeviceSettings deviceSettings)
        {
            using (var op = this.Operation())
            {
                if (string.IsNullOrEmpty(deviceSettings.CacheFolderPath))
                {
                    return;
                }

                try
                {
                    Directory.CreateDirectory(Path.GetFullPath(Environment.ExpandEnvironmentVariables(deviceSettings.CacheFolderPath)));
                }
                catch (Exception exc)
                {
                    throw op.ErrorEx(new UserDeviceSettingsLoadException($"Cannot apply the Cache Folder Path: {deviceSettings.CacheFolderPath}.",
                        UserDeviceSettingsLoadException.Causes.InvalidCachePathSettings, exc));
                }
            }
        }

        void Apply(DeviceSettings deviceSettings)
        {
            using (var op = this.Operation())
            {
                var account = Account;
                CacheLevel newCacheLevel;
                // Maps server levels to account levels. The default case matches the validation
                // above.
                switch (deviceSettings.CachingLevel)
                {
                    case DeviceCachingLevels.IntelliCache: newCacheLevel = CacheLevel.Intelligent; break;
                    case DeviceCachingLevels.AlwaysActive: newCacheLevel = CacheLevel.Always; break;
                    case DeviceCachingLevels.NeverUseIntelliCache: newCacheLevel = CacheLevel.Never; break;
                    default: throw op.ErrorEx(new UserDeviceSettingsLoadException($"An error occurred while refreshing the User Device Settings. Unknown CachingLevel: {deviceSettings.CachingLevel}",
                                UserDeviceSettingsLoadException.Causes.InvalidCacheSettings));
                }

                account.CacheLevel = newCacheLevel;
                // Sizes are stored unchanged, in megabytes.
                Account.IntlCacheFloorThresholdInMb = deviceSettings.IntelliCacheMinSizeMb;
                Account.IntlCacheCeilingThresholdInMb = deviceSettings.IntelliCacheMaxSizeMb;

                if (!string.IsNullOrEmpty(deviceSettings.CacheFolderPath))
                {
                    // Stored with variables expanded but not converted to a full path, unlike the
                    // form checked in ValidateCacheFolder.
                    Account.Settings.FolderCache = Environment.ExpandEnvironmentVariables(deviceSettings.CacheFolderPath);
                }

                try
                {
                    // If the account save throws, the settings save is skipped. Either failure is
                    // reported as CannotApply, though the in-memory Account fields are already
                    // changed.
                    Global.AccountRepository.Save(Account);
                    Account.Settings.Save();
                }
                catch (Exception exc)
                {
                    throw op.ErrorEx(new UserDeviceSettingsLoadException("An error occurred while refreshing the User Device Settings. Cannot apply.",
                        UserDeviceSettingsLoadException.Causes.CannotApply, exc));
                }
            }
        }
    }
}
