/*
 * Holds the account-creation settings that the installer collects and writes them as XML under the
 * common application data folder, in a subfolder named by the RebrandedAppName session property.
 * Callers fill in the properties first and then call Save.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Deployment.WindowsInstaller;

namespace VALSAFEN.Installer.WixSharp.CustomActions
{
    public class AccountCreatorRunnerSettings
    {
        public string Username { get; set; }
        public string CreationEntityId { get; set; }
        public string EmailTemplate { get; set; }
        public string UsernameTemplate { get; set; }
        public string GenerationToken { get; set; }
        public string PolicyId { get; set; }
        public string AccountQuota { get; set; }
        public string SilentMode { get; set; }
        public bool OneUserPerDevice { get; set; }
        public bool DisableAutoLogin { get; set; }
        public bool UseActiveWindowsUsers { get; set; }

        /// <summary>
        /// Writes every public property of this instance to AccountCreatorRunnerSettings.xml.
        /// FileMode.Create replaces any earlier file, and CreateDirectory does nothing when the
        /// folder already exists.
        /// </summary>
        public void Save(Session session)
        {
            string productName = session["RebrandedAppName"];
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                productName);
            Directory.CreateDirectory(path);
            using (var fileStream = new FileStream(Path.Combine(path, "AccountCreatorRunnerSettings.xml"),
                FileMode.Create))
            {
                var xmlSerializer = new XmlSerializer(typeof(AccountCreatorRunnerSettings));
                xmlSerializer.Serialize(fileStream, this);
            }
        }
    }
}
