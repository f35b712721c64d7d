/*
 * Holds the account-creation settings and reads them from an XML file named "account.settings" in
 * the common application data folder. Load deserializes that file with XmlSerializer when it
 * exists and unit-test mode is off. Otherwise it returns a new instance with every property at its
 * default.
 */
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Common;
using System.Xml.Serialization;
using VALSAFEN.SDK.Contracts;

namespace DorbeVex.Client.Library
{
    public class AccountCreatorRunnerSettings
    {
        #region Properties

        public string Username { get; set; }

        public int CreationEntityId { get; set; }

        public string EmailTemplate { get; set; }

        public string UsernameTemplate { get; set; }

        public string GenerationToken { get; set; }

        public int PolicyId { get; set; }

        public int AccountQuota { get; set; }

        public string SilentMode { get; set; }

        /// <summary>
        /// True only when SilentMode equals "HEADLESS" exactly, using an ordinal, case-sensitive
        /// comparison, so null or "headless" gives false. Because it is get-only, XmlSerializer
        /// does not write or read it.
        /// </summary>
        public bool IsSilentMode => SilentMode == "HEADLESS";

        public bool OneUserPerDevice { get; set; }

        public bool DisableAutoLogin { get; set; }

        public bool UseActiveWindowsUsers { get; set; }
        #endregion
        #region Methods

        public static AccountCreatorRunnerSettings Load()
        {
            string appDataPath = Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "account.settings");
            // In unit-test mode the file is ignored even if present, so tests always get defaults.
            if (!UnitTests.Mode && File.Exists(appDataPath))
            {
                using (var fileStream = File.OpenRead(appDataPath))
                {
                    var xmlSerializer = new XmlSerializer(typeof(AccountCreatorRunnerSettings));
                    var settings = (AccountCreatorRunnerSettings)xmlSerializer.Deserialize(fileStream);
                    return settings;
                }
            }

            return new AccountCreatorRunnerSettings();
        }
        #endregion
    }
}
