using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using AlphaFS = Alphaleonis.Win32.Filesystem;
using Operations.Logger;
using System.Linq;
namespace DorbeVex.Features.Upgrade.Settings
{
	/// <summary>
	/// Base class for all user settings objects
	/// </summary>
	public abstract class UserSettingsBase
	{
		/// <summary>
		/// Settings suffix for all settings files
		/// </summary>
		protected const string SettingsFileNameSuffix = "Settings.xml";

		/// <summary>
		/// Constructor
		/// </summary>
		protected UserSettingsBase() { }


		#region [public and proteceted properies]

		/// <summary>
		/// Gets/sets the the local backup folder path.
		/// </summary>
		public string FolderLocalBackup { get; set; }

		/// <summary>
		/// Gets/sets the the recovery folder path.
		/// </summary>
		public string FolderRecovery { get; set; }

		/// <summary>
		/// Gets/sets the the temp folder path.
		/// </summary>
		public string FolderTemp { get; set; }

		/// <summary>
		/// Gets/sets the the cache folder path.
		/// </summary>
		public string FolderCache { get; set; }


		/// <summary>
		/// Gets/sets the whether include filter is enabled.
		/// </summary>
		public bool IncludeFilterEnabled { get; set; }

		/// <summary>
		/// Gets/sets the the list of files to selectively include in the backup.
		/// </summary>
		[XmlElement("IncludeFilter")]
		public string IncludeFilesFilter { get; set; }

		/// <summary>
		/// Gets/sets the the list of directories to selectively include in the backup.
		/// </summary>
		public string IncludeFoldersFilter { get; set; }

		/// <summary>
		/// Gets/sets the whether exclude filter is enabled.
		/// </summary>
		public bool ExcludeFilterEnabled { get; set; }

		/// <summary>
		/// Gets/sets the the list of files to selectively exclude from the backup.
		/// </summary>
		[XmlElement("ExcludeFilter")]
		public string ExcludeFilesFilter { get; set; }

		/// <summary>
		/// Gets/sets the the list of directories to selectively exclude from the backup.
		/// </summary>
		public string ExcludeFoldersFilter { get; set; }

		/// <summary>
		/// Gets/sets ids for every dialog which requires to NOT be shown
		/// </summary>
		public List<String> DoNotShowDialogs { get; set; }

		#endregion [public and proteceted properies]

		#region [statics]

		/// <summary>
		/// Gets a filename for the specified user.
		/// </summary>
		/// <param name="userName">Name of the user.</param>
		/// <returns></returns>
		protected static string GetFileName(string userName)
		{
			// Example: "user1" gives "user1_Settings.xml". The user name is inserted as given,
			// with no check for characters that are invalid in a path.
			string result = String.Format("{0}_{1}", userName, SettingsFileNameSuffix);
			return result;
		}


		/// <summary>
		/// Loads settings for the user from disk.
		/// </summary>
		protected static T Load<T>(string settingsPath, ILog log) where T : UserSettingsBase
		{
			if (File.Exists(settingsPath))
			{
				try
				{
					using (StreamReader reader = new StreamReader(settingsPath))
					{
						XmlSerializer serializer = new XmlSerializer(typeof (T));

						return (T) serializer.Deserialize(reader);
					}
				}
				catch (Exception ex)
				{
					// A failure is only logged as a warning and never rethrown, so a corrupt file
					// reads the same as a missing one.
					log.Warn("Unable to load settings from the file {0}: {1}", settingsPath, ex.Message);
				}
			}

			return null;
		}

		#endregion [statics]

		#region [public and protected methods]

		/// <summary>
		/// Saves settings for the user to disk.
		/// </summary>
		protected void Save<T>(string settingsPath) where T : UserSettingsBase
		{
			using (TextWriter writer = new StreamWriter(settingsPath))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				serializer.Serialize(writer, this);
			}
		}

		#endregion [public and protected methods]
	}
}
