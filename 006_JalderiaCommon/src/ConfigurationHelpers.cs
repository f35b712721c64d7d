/*
 * Reads application settings from the executable's configuration file and builds per-machine data
 * paths. Every lookup goes through TryGetAppSettingsValue, which never throws, so callers fall
 * back to a default when a key is missing, unreadable or unparsable.
 */
namespace Jalderia.Common
{
    using System;
    using System.Configuration;
    using System.Globalization;
    using System.IO;

    using Microsoft.Win32;

    public static class ConfigurationHelpers
    {
        public const string RoleBaseSecurityAppSettingsKey = "roleBasedSecurity";
        public const string ChannelTypeAppSettingsKey = "mode";
        public const string ProgramDataAppSettingsKey = "programData";
        public const string DebugModeAppSettingsKey = "debugMode";
        public const string ManualModeSettingsKey = "manualMode";
        public const string IteStreamSizeTriggerKey = "IteStreamSizeTrigger";

        /// <summary>
        /// Opens the configuration on every call; any exception while loading it is swallowed and
        /// reported as false with an empty value.
        /// </summary>
        public static bool TryGetAppSettingsValue(string key, out string value)
        {
            value = string.Empty;

            if (string.IsNullOrWhiteSpace(key))
            {
                return false;
            }

            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                AppSettingsSection appSection = config.AppSettings;

                if (appSection != null && config.AppSettings.Settings[key] != null)
                {
                    value = config.AppSettings.Settings[key].Value;
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        public static JalderiaComputerRole GetComputerRole()
        {
            string strValue;

            long longValue;

            // The value is parsed as hex, so "1F" gives role 31; a string with an 0x prefix fails
            // parsing and yields Nothing.
            if (TryGetAppSettingsValue("ComputerRole", out strValue)
                && long.TryParse(strValue, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out longValue))
            {
                return (JalderiaComputerRole)longValue;
            }

            return JalderiaComputerRole.Nothing;
        }

        public static bool IsDebugMode()
        {
            bool result = false;
            string value;
            bool bValue;

            // Missing or non-boolean values, such as "1", leave debug mode off.
            if (TryGetAppSettingsValue(DebugModeAppSettingsKey, out value)
                && bool.TryParse(value, out bValue))
            {
                result = bValue;
            }

            return result;
        }

        public static string GetAppDataPath()
        {
            string programData = string.Empty;
            var platform = Environment.OSVersion.Platform;
            // On Unix a fixed directory is used instead of an environment variable.
            if (platform == PlatformID.Unix)
            {
                programData = "/opt/data";
            }
            else
            {
                programData = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");
                // Versions before 6 nest the data under an "Application Data" subfolder of
                // ALLUSERSPROFILE.
                if (Environment.OSVersion.Version.Major < 6)
                {
                    programData = Path.Combine(programData, "Application Data");
                }
            }

            return programData;
        }

        public static string GetJalleroAppDataPath()
        {
            // Appends two fixed folder levels to the platform data path; on Unix the result lies
            // under /opt/data.
            return Path.Combine(GetAppDataPath(), @"Jallero Software", @"Remote Management");
        }
    }
}
