/*
 * Keeps process-wide state in static members: the signed-in account and its lazily built
 * repository, the event bus, replaceable service factories, the branding holder and registry
 * helpers. Registry reads go through GetRegKeyValsafen, which prefers the native key and falls
 * back to the Wow6432Node copy. Registry and settings failures are logged and turned into default
 * results such as 0, false or null rather than thrown. The silent-mode flag is read once and then
 * cached for the life of the process.
 */
using Operations.Logger;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Settings.Rebranding;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace VALSAFEN.Client.Core
{
    public static class Global
    {
        private static readonly ILog log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Built on first read from DB.DB.Config() and reused until Account is set to null, which
        /// drops it so that the next read builds a new one.
        /// </summary>
        public static IAccountRepository AccountRepository => accountRepository ?? (accountRepository = new AccountRepository(DB.DB.Config()));
        private static IAccountRepository accountRepository;

        public static Account Account
        {
            get => account;

            set
            {
                if (value == null)
                {
                    accountRepository = null;
                }

                account = value;
            }
        }

        /// <summary>
        /// Created once per process and not replaceable, because the property has no setter.
        /// </summary>
        public static IEventBus EventBus { get; } = new EventBus(null);

        public static IProtectManagerFactory ProtectManagerFactory { get; set; } = new ProtectManagerFactoryCore();

        public static System.Threading.SynchronizationContext MainSynchronizationContext { get; set; }

        private static Account account;

        public static IAuthServiceFactory AuthServiceFactory { get; set; } = new AuthServiceFactoryCore();

        public static bool LoggedInAsAdmin { get; set; }

        public static IRebrandingHolder RebrandingHolder { get; } = new RebrandingHolder();

        /// <summary>
        /// Writes csvPath as a string value under the writable key; any failure, including neither
        /// key existing, is logged and not rethrown.
        /// </summary>
        public static void SetRecoveryRegistry(string csvPath)
        {
            try
            {
                GetRegKeyValsafen(true).SetValue(LastRecoveryCsvRegistry, csvPath, RegistryValueKind.String);
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        public const string LastRecoveryCsvRegistry = "LastRecoveryCsv";

        // The placeholders of the account page URL that the editions fill (as 058's older Build does).
        public const string PlaceHolderLogin = "{username}";
        public const string PlaceHolderPassword = "{password}";

        /// <summary>
        /// Returns null when neither the native nor the Wow6432Node key exists, so callers must
        /// check for null.
        /// </summary>
        private static RegistryKey GetRegKeyValsafen(bool writable = false)
        {
            return Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VALSAFEN", writable) ??
                   Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\VALSAFEN", writable);
        }

        /// <summary>
        /// Returns 0 when the key or the BrandedEntityID value is missing, when the value does not
        /// parse, or on any error.
        /// </summary>
        public static int GetEntityID()
        {
            try
            {
                RegistryKey rk = GetRegKeyValsafen();
                if (rk != null)
                {
                    object obj = rk.GetValue("BrandedEntityID");
                    if (obj != null)
                    {
                        string value = obj.ToString();
                        // The Integer style with the invariant culture accepts surrounding
                        // whitespace and a leading sign: " 42 " gives 42, while "4.2" fails, is
                        // logged, and the method returns 0.
                        if (int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int result))
                            return result;
                        log.Warn("Cannot parse Int32 (EntityID) from [{0}]", value);
                    }
                }
                else
                {
                    log.Warn("EntityID Registry key was not found");
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to read EntityID from registry.");
            }
            return 0;
        }

        /// <summary>
        /// Null until the first IsSilentMode read; from then on it holds the cached result.
        /// </summary>
        private static bool? isSilentMode;
        private static object locker = new object();
        public static bool IsSilentMode
        {
            get
            {
                if (isSilentMode != null)
                {
                    return isSilentMode.Value;
                }

                lock (locker)
                {
                    // The second check inside the lock stops a second concurrent first reader from
                    // loading the settings again; the first computed value stays.
                    if (isSilentMode != null)
                    {
                        return isSilentMode.Value;
                    }

                    isSilentMode = GetSilentMode();
                    return isSilentMode.Value;
                }
            }
        }

        /// <summary>
        /// Any failure reads as not silent, and IsSilentMode caches that false like a real value.
        /// </summary>
        private static bool GetSilentMode()
        {
            try
            {
                return AccountCreatorRunnerSettings.Load().IsSilentMode;
            }
            catch(Exception e)
            {
                log.Error(e, "Cannot read SilentMode settings from the registry");
            }
            return false;
        }

        public static string GetPowerShellVersion()
        {
            try
            {
                // The native and Wow6432Node containers are both scanned, so the same version can
                // appear twice, which does not change the result.
                var keys = new List<string>();
                keys.AddRange(GetVersions(@"SOFTWARE\Microsoft\PowerShell"));
                keys.AddRange(GetVersions(@"SOFTWARE\Wow6432Node\Microsoft\PowerShell"));
                // Versions are ordered as versions (a bare "5" as 5.0), unparseable ones as 0.0.
                // For example, "5.1" comes before "2.0". When every entry is unparseable, the
                // first one in list order is returned. An empty list returns null.
                return keys.OrderByDescending(v =>
                    Version.TryParse(v.Contains(".") ? v : v + ".0", out var result)
                        ? result : new Version(0, 0)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                log.Error("Cannot get Powershell version: {0}", ex.Message);
                // Errors give null, the same result as when both containers exist but hold no
                // version.
                return null;
            }
        }

        /// <summary>
        /// Product name from the AssemblyProductAttribute on the assembly that declares Global;
        /// null when the attribute is absent.
        /// </summary>
        public static string GetProductName()
        {
            object attr = typeof(Global).Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), true).FirstOrDefault();
            return (attr as AssemblyProductAttribute)?.Product;
        }

        /// <summary>
        /// A lazy iterator: the registry is read only while the caller enumerates, here inside
        /// GetPowerShellVersion's try. Each subkey of the container is checked for a
        /// PowerShellEngine key holding a PowerShellVersion value.
        /// </summary>
        private static IEnumerable<string> GetVersions(string containerKey)
        {
            RegistryKey powerShellKey = Registry.LocalMachine.OpenSubKey(containerKey);
            if (powerShellKey == null)
            {
                // A missing container key yields an empty string, which counts as 0 in the
                // ordering and so is returned only when nothing parses as a version.
                yield return string.Empty;
                yield break;
            }

            foreach (string subkeyName in powerShellKey.GetSubKeyNames())
            {
                string engineKeyPath = $@"{containerKey}\{subkeyName}\PowerShellEngine";
                RegistryKey engineKey = Registry.LocalMachine.OpenSubKey(engineKeyPath);
                // Subkeys without an engine key are skipped, as are engine keys without a version
                // value.
                if (engineKey == null)
                {
                    continue;
                }

                object version = engineKey.GetValue("PowerShellVersion");
                if (version != null)
                {
                    yield return version.ToString();
                }
            }
        }

        /// <summary>
        /// No default value, so this stays null until something assigns it.
        /// </summary>
        public static IFileSystemCache FileSystemCache { get; set; }

        public static IFileSystemCacheCalcFactory FileSystemCacheCalcFactory { get; set; } = new FileSystemCacheCalcFactoryCore();

        public static IAppTerminator AppTerminator { get; set; }

        public static IFileSystemProviderFactory FileSystemProviderFactory { get; set; }

        public static IBuildLoader BuildLoader { get; set; } = new BuildLoader();
    }
}
