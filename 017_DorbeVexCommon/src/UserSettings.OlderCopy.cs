/*
 * Keeps per-user folder locations and stores them as XML in a file named from the user name under
 * the common path. Load returns Folders defaults when the file is absent and otherwise
 * deserializes it. Save writes the current values back.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using DorbeVex.Common.Settings;

namespace DorbeVex.Common
{
	[Serializable]
	public class UserSettings
	{
		#region Fields

		/// <summary>
		/// This suffix is joined after the user name and a dot to form the file name.
		/// </summary>
		private static string settingsFileNameSufix = "Settings.xml";

		#endregion


		#region Properties

		public string FolderLocalBackup { get; set; }
		public string FolderRecovery { get; set; }
		public string FolderTemp { get; set; }
		public string FolderCache { get; set; }
		public string FolderPackages { get; set; }

		#endregion


		#region Constructor

		/// <summary>
		/// The constructor is private, so callers obtain instances only through Load.
		/// </summary>
		private UserSettings()
		{
			FolderLocalBackup = Folders.DefaultLocalBackupFolder;
			FolderRecovery = Folders.DefaultRecoveryFolder;
			FolderTemp = Folders.DefaultTempDir;
			FolderCache = Folders.DefaultCachePath;
			FolderPackages = Folders.DefaultPackagesPath;
		}

		#endregion


		#region Static methods

		public static UserSettings Load(string userName)
		{
			string path = GetSettingsFilePath(userName);

			// A missing file yields defaults, and nothing is written to disk until Save is called.
			if (!File.Exists(path))
			{
				return new UserSettings();
			}
			using (StreamReader reader = new StreamReader(path))
			{
				XmlSerializer xs = new XmlSerializer(typeof(UserSettings));
				return (UserSettings) xs.Deserialize(reader);
			}
		}

		#endregion


		#region Public methods

		public void Save(string userName)
		{
			// Save rejects a null or empty user name, but Load performs no such check.
			Guard.AgainstNullOrEmpty(userName, "userName");

			string path = GetSettingsFilePath(userName);

			// StreamWriter replaces any existing file at this path.
			using (TextWriter writer = new StreamWriter(path))
			{
				XmlSerializer xs = new XmlSerializer(typeof(UserSettings));
				xs.Serialize(writer, this);
			}
		}

		#endregion


		#region Private methods

		/// <summary>
		/// The user name "user1" gives "user1.Settings.xml" under the common path.
		/// </summary>
		private static string GetSettingsFilePath(string userName)
		{
			return Path.Combine(Services.GetCommonPath(string.Empty), string.Format("{0}.{1}",
				userName, settingsFileNameSufix));
		}

		#endregion
	}
}
