using System;
using System.IO;

namespace DorbeVex.Features.Upgrade.Settings
{
	/// <summary>
	/// The per-backup user settings file ("name_Settings.xml") that the upgrade scripts read and
	/// rewrite in the common application data folder.
	/// </summary>
	public class UserSettings : UserSettingsBase
	{
		/// <summary>
		/// Folder of the settings files; the scripts set it before Load.
		/// </summary>
		public static string CommonApplicationDataFolder { get; set; }

		/// <summary>
		/// Loads the settings of the name; new empty settings when there is no readable file.
		/// </summary>
		public static UserSettings Load(string userName)
		{
			return Load<UserSettings>(GetFilePath(userName), Program.Log) ?? new UserSettings();
		}

		/// <summary>
		/// Saves the settings under the name.
		/// </summary>
		public void Save(string userName)
		{
			Save<UserSettings>(GetFilePath(userName));
		}

		private static string GetFilePath(string userName)
		{
			return Path.Combine(CommonApplicationDataFolder, GetFileName(userName));
		}
	}
}
