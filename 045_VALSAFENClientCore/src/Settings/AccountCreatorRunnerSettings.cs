/*
 * Holds the account creator runner's settings and loads them from an XML file named
 * AccountCreatorRunnerSettings.xml in the common application data folder using XmlSerializer. When
 * unit-test mode is on or the file does not exist, Load returns a new instance whose strings are
 * null, numbers zero and flags false.
 */
using FileStream = System.IO.FileStream;
using VALSAFEN.SharedEverywhere;
using System.Xml.Serialization;
using Alphaleonis.Win32.Filesystem;

namespace VALSAFEN.Client.Core.Settings
{
    public class AccountCreatorRunnerSettings
    {
        public string Username { get; set; }
        public int CreationEntityId { get; set; }
        public string EmailTemplate { get; set; }
        public string UsernameTemplate { get; set; }
        public string GenerationToken { get; set; }
        public int PolicyId { get; set; }
        public int AccountQuota { get; set; }
        public string SilentMode { get; set; }
        public bool OneUserPerDevice { get; set; }
        public bool DisableAutoLogin { get; set; }
        public bool UseActiveWindowsUsers { get; set; }

        /// <summary>
        /// True only for the exact string "1"; null, "true" or " 1" all give false.
        /// </summary>
        public bool IsSilentMode => SilentMode == "1";

        public static AccountCreatorRunnerSettings Load()
        {
            string file = Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "AccountCreatorRunnerSettings.xml");
            // Unit-test mode is checked first, so tests never read the file even when it exists.
            if (!UnitTests.Mode && File.Exists(file))
            {
                using (FileStream fs = File.OpenRead(file))
                {
                    // Malformed XML makes Deserialize throw, and the exception reaches the caller;
                    // the stream is still closed by the using block.
                    XmlSerializer serializer = new XmlSerializer(typeof(AccountCreatorRunnerSettings));
                    return (AccountCreatorRunnerSettings)serializer.Deserialize(fs);
                }
            }
            else
            {
                return new AccountCreatorRunnerSettings();
            }
        }
    }
}
