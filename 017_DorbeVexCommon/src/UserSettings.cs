/*
 * Holds one user's backup settings as XML in a per-user file, named from the user name plus
 * Settings.xml, and keeps scheduling settings in a separate shared file. Load reads and migrates
 * the user file, and falls back to New when that file is missing or unreadable. Load then always
 * fills DoNotShowDialogs and attaches scheduling settings from the shared file, which
 * LoadSchedulingSettings recreates with defaults when it can't read it. Save writes both files
 * back. Folder paths are stored as empty strings when they equal the application default, and the
 * ForXmlOnly properties expose those raw values to the serializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Operations.Logger;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Helpers;
using DorbeVex.Common.Settings;
using VALSAFEN.SharedEverywhere;

namespace DorbeVex.Common
{
    public class UserSettings : IFilterSettings, IThrottlerSettings, IUserSettings
    {
        private static readonly ILog Log = Context.I.LogManager.GetLog(typeof(UserSettings));
        private const string SettingsFileNameSuffix = "Settings.xml";
        
        /// <summary>
        /// New and Migrate write this value into Version; a loaded file with an empty Version is
        /// treated as older and migrated.
        /// </summary>
        private const string ActualVersion = "6.7";
        
        /// <summary>
        /// _username is a private field, so the XML serializer never stores it; the loaders set it
        /// after deserializing, and Save needs it to build the file path.
        /// </summary>
        string _username;
        string _folderTemp;
        string _folderLocalBackup;
        string _folderRecovery;
        string _folderCache;

        public bool ThrottleAlways { get; set; } = true;

        public DayOfWeek ThrottleFromDay { get; set; } = DayOfWeek.Monday;

        public DayOfWeek ThrottleToDay { get; set; } = DayOfWeek.Friday;

        /// <summary>
        /// Throttle times are held as milliseconds: 8 hours gives 28,800,000 and 17 hours gives
        /// 61,200,000, with a Monday to Friday window by default.
        /// </summary>
        public int ThrottleFromTime { get; set; } = (int)TimeSpan.FromHours(8).TotalMilliseconds;


        public int ThrottleToTime { get; set; } = (int)TimeSpan.FromHours(17).TotalMilliseconds;

        #region Constructors

        /// <summary>
        /// This is the only parameterless constructor, so deserialization in TryLoadFromFile
        /// creates instances through it. Its values and the property initializers remain for any
        /// element the file lacks. It leaves _username and DoNotShowDialogs unset; the loader and
        /// SetDefaultFolders supply them afterwards.
        /// </summary>
        UserSettings()
        {                        
            EnableSSL = true;
            FileFolderRemoveUnchangedEnabled = false;
            FileFolderRemoveDeletedEnabled = false;            
        }

        /// <summary>
        /// New uses this constructor for a user with no readable file; SetDefaultFolders gives
        /// DoNotShowDialogs an empty list here.
        /// </summary>
        UserSettings(string username)
        {
            _username = username;
            EnableSSL = true;
            SetDefaultFolders();
        }

        #endregion

        /// <summary>
        /// Its only effect is to make DoNotShowDialogs non-null, because a deserialized file
        /// without that element leaves it null. It runs after every Load and every Save.
        /// </summary>
        private void SetDefaultFolders()
        {
            if (DoNotShowDialogs == null) DoNotShowDialogs = new List<string>();
        }

        #region Load and Save

        public static UserSettings New(string username)
        {
            // Stamping the current version means a fresh object is never run through the filter
            // migration.
            return new UserSettings(username) { Version = ActualVersion };
        }

        /// <summary>
        /// Never returns null. A missing or unreadable file yields fresh settings from New, and
        /// those are not written to disk until Save is called.
        /// </summary>
        public static UserSettings Load(string username)
        {
            Guard.AgainstNullOrEmpty(username, nameof(username));
            
            UserSettings userSettings;
            if (!TryLoadFromFile(username, out userSettings))
            {
                userSettings = UserSettings.New(username);
            }

            userSettings.SetDefaultFolders();
            // Scheduling settings are shared by all users and are read again from the global file
            // on every Load.
            userSettings.SchedulingSettings = LoadSchedulingSettings();
            return userSettings;
        }

        public static ISchedulingSettings LoadSchedulingSettings()
        {
            SchedulingSettings schedulingSettings;
            // In unit test mode the file is never read, and defaults are written each time.
            // Outside tests, an unreadable file is overwritten with defaults and its contents are
            // lost.
            if (UnitTests.Mode || !TryLoadSchedulingSettingsFromFile(out schedulingSettings))
            {
                schedulingSettings = new SchedulingSettings();
                var filePath = GetFilePath(BackupSchedulingSettingsFileName);
                // The folder may not exist yet on a first run; CreateDirectory does nothing when
                // it already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                using (TextWriter writer = new StreamWriter(filePath))
                {
                    XmlSerializers.Get(typeof(SchedulingSettings)).Serialize(writer, schedulingSettings);
                }
            }
            return schedulingSettings;
        }

        /// <summary>
        /// Returns false both when the file is missing and when deserialization throws, because the
        /// out value then stays null.
        /// </summary>
        static bool TryLoadSchedulingSettingsFromFile(out SchedulingSettings schedulingSettings)
        {
            schedulingSettings = null;
            var filePath = GetFilePath(BackupSchedulingSettingsFileName);
            if (File.Exists(filePath))
            {
                try
                {
                    using (var reader = new StreamReader(filePath))
                    {
                        schedulingSettings = (SchedulingSettings)XmlSerializers.Get(typeof(SchedulingSettings)).Deserialize(reader);
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn("Failed to load backup settings from: {0} - {1}", filePath, ex.Message);
                }
            }
            return schedulingSettings != null;
        }

        const string BackupSchedulingSettingsFileName = "@BackupScheduling.Global";

        static bool TryLoadFromFile(string username, out UserSettings userSettings)
        {
            userSettings = null;
            var filePath = GetFilePath(username);
            if (File.Exists(filePath))
            {
                try
                {
                    using (var reader = new StreamReader(filePath))
                    {
                        userSettings = (UserSettings)XmlSerializers.Get(typeof(UserSettings)).Deserialize(reader);
                        // This must be set before Migrate, because Migrate may call Save, and Save
                        // builds its path from _username.
                        userSettings._username = username;
                        userSettings.Migrate();
                    }
                }
                catch (Exception ex)
                {
                    Log.Warn("Failed to load backup settings from: {0} - {1}", filePath, ex.Message);
                }
            }
            return userSettings != null;
        }

        public bool StopIfACPowerLost { get; set; }

        /// <summary>
        /// Excluded from the user file; it lives in its own file and Load restores it.
        /// </summary>
        [XmlIgnore]
        public ISchedulingSettings SchedulingSettings { get; set; }

        /// <summary>
        /// Writes the user file first and then the scheduling file. Both files sit in one folder,
        /// so the single CreateDirectory covers both. An exception from either write propagates,
        /// but the finally block still leaves DoNotShowDialogs non-null.
        /// </summary>
        public void Save()
        {
            try
            {
                //Save user settings
                var filePath = GetFilePath(_username);
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                using (TextWriter writer = new StreamWriter(filePath))
                {
                    XmlSerializers.Get(typeof(UserSettings)).Serialize(writer, this);
                }

                filePath = GetFilePath(BackupSchedulingSettingsFileName);
                using (TextWriter writer = new StreamWriter(filePath))
                {
                    XmlSerializers.Get(typeof(SchedulingSettings)).Serialize(writer, SchedulingSettings);
                }
            }
            finally
            {
                SetDefaultFolders();
            }
        }

        #endregion

        #region Settings File Methods

        /// <summary>
        /// The suffix is appended with no separator. For example, user name user1 gives
        /// user1Settings.xml inside CommonApplicationDataFolder, or inside "unit test data" under
        /// the base directory in unit test mode.
        /// </summary>
        public static string GetFilePath(string username)
        {
            if (UnitTests.Mode)
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "unit test data", username + SettingsFileNameSuffix);
            }

            return Path.Combine(ApplicationSettings.CommonApplicationDataFolder, username + SettingsFileNameSuffix);
        }
        #endregion

        #region IUserSettings Members

        public String Version { get; set; }

        /// <summary>
        /// A read returns LocalBackupFolderDefault whenever the stored value is null or empty.
        /// Writing that default stores an empty string instead, so the file records only changed
        /// paths. Example: setting the default stores "", and a later read returns the default
        /// again.
        /// </summary>
        [XmlIgnore]
        public string FolderLocalBackup
        {
            get
            {
                return string.IsNullOrEmpty(_folderLocalBackup) ? ApplicationSettings.LocalBackupFolderDefault : _folderLocalBackup;
            }
            set { _folderLocalBackup = value == ApplicationSettings.LocalBackupFolderDefault ? string.Empty : value; }
        }

        /// <summary>
        /// Gives the serializer the raw field, so a default folder is saved as empty. Its setter
        /// goes through FolderLocalBackup, so a loaded path equal to the default is also turned
        /// into empty.
        /// </summary>
        [XmlElement("FolderLocalBackup")]
        public string FolderLocalBackupForXmlOnly
        {
            get { return _folderLocalBackup; }
            set { FolderLocalBackup = value; }
        }

        /// <summary>
        /// Uses the same default-as-empty scheme as FolderLocalBackup, with RecoveryFolderDefault.
        /// </summary>
        [XmlIgnore]
        public string FolderRecovery
        {
            get { return string.IsNullOrEmpty(_folderRecovery) ? ApplicationSettings.RecoveryFolderDefault : _folderRecovery;}
            set { _folderRecovery = value == ApplicationSettings.RecoveryFolderDefault ? string.Empty : value; }
        }

        /// <summary>
        /// Raw-field XML counterpart of FolderRecovery, working like FolderLocalBackupForXmlOnly.
        /// </summary>
        [XmlElement("FolderRecovery")]
        public string FolderRecoveryForXmlOnly
        {
            get { return _folderRecovery; }
            set { FolderRecovery = value; }
        }

        /// <summary>
        /// Uses the same default-as-empty scheme, with TempFolderDefault.
        /// </summary>
        [XmlIgnore]
        public string FolderTemp
        {
            get
            {
                return string.IsNullOrEmpty(_folderTemp) ? ApplicationSettings.TempFolderDefault : _folderTemp;
            }
            set { _folderTemp = value == ApplicationSettings.TempFolderDefault ? string.Empty : value; }
        }

        [XmlElement("FolderTemp")]
        public string FolderTempForXmlOnly
        {
            get { return _folderTemp; }
            set { FolderTemp = value; }
        }

        /// <summary>
        /// Uses the same default-as-empty scheme, with CacheFolderDefault.
        /// </summary>
        [XmlIgnore]
        public string FolderCache
        {
            get
            {
                return string.IsNullOrEmpty(_folderCache) ? ApplicationSettings.CacheFolderDefault : _folderCache;
            }
            set { _folderCache = value == ApplicationSettings.CacheFolderDefault ? string.Empty : value; }
        }

        [XmlElement("FolderCache")]
        public string FolderCacheForXmlOnly
        {
            get { return _folderCache; }
            set { FolderCache = value; }
        }
       
        public bool IncludeFilterEnabled { get; set; }

        /// <summary>
        /// The file stores this value under the element IncludeFilter, not under the property name.
        /// </summary>
        [XmlElement("IncludeFilter")]
        public string IncludeFilesFilter { get; set; }
        public string IncludeFoldersFilter { get; set; }

        public bool ExcludeFilterEnabled { get; set; }

        /// <summary>
        /// The file stores this value under the element ExcludeFilter, not under the property name.
        /// </summary>
        [XmlElement("ExcludeFilter")]
        public string ExcludeFilesFilter { get; set; }
        public string ExcludeFoldersFilter { get; set; }

        /// <summary>
        /// Stays null after deserializing a file without this element, until SetDefaultFolders
        /// runs.
        /// </summary>
        public List<string> DoNotShowDialogs { get; set; }
        public bool EnableSSL { get; set; }

        public bool ThrottlingEnabled { get; set; }

        public long ThrottlingMbPerDay { get; set; }

        public bool SpeedThrottlingEnabled { get; set; }

        public long SpeedThrottlingKbPerSecond { get; set; }

        public bool ExcludeFilesOlderThanDateTicksEnabled { get; set; }

        public long ExcludeFilesOlderThanDateTicks { get; set; }

        public bool ExcludeFilesLargerThanMbEnabled { get; set; }

        public long ExcludeFilesLargerThanMb { get; set; }

        public bool ExcludeFilesSmallerThanKbEnabled { get; set; }
        
        public long ExcludeFilesSmallerThanKb { get; set; }

        public bool FileFolderRemoveUnchangedEnabled { get; set; }

        public Int32? RemoveUnchangedFilesAfterDays { get; set; }

        public bool FileFolderRemoveDeletedEnabled { get; set; }

        public Int32? RemoveDeletedFilesAfterDays { get; set; }

        public bool BackupOstFiles { get; set; }

        public bool RunMissedTasks { get; set; }
        
        public bool WakePCToStartTasks { get; set; }
        
        public bool StartOnACPowerOnly { get; set; }
		
        #endregion

        #region Migrations

        /// <summary>
        /// Runs on every file load. Only a file with no Version has its filter strings converted,
        /// is stamped with ActualVersion and is saved at once. A file carrying any version string,
        /// even an older one, is left as it is.
        /// </summary>
        public void Migrate()
        {
            var changesHaveBeenMade = false;

            // convert exclude/include filters to wild cards from file type regexes
            if (String.IsNullOrEmpty(Version))
            {
                MigrateExcludeIncludeFiltersToWildCards();
                Version = ActualVersion;
                changesHaveBeenMade = true;
            }

            if (changesHaveBeenMade)
                Save();
        }

        private void MigrateExcludeIncludeFiltersToWildCards()
        {
            ExcludeFilesFilter = FileTypesToWildCards(ExcludeFilesFilter);
            IncludeFilesFilter = FileTypesToWildCards(IncludeFilesFilter);
        }

        /// <summary>
        /// Splits on Regexes.EmailSplitChars and drops empty pieces. A piece containing * or ? is
        /// kept as it is; any other piece loses its leading dots and gets "*." in front, and the
        /// results are joined with "|". Example: the pieces doc, .txt and a*.log give
        /// *.doc|*.txt|a*.log. Null stays null, and a string with no pieces gives an empty string.
        /// </summary>
        private string FileTypesToWildCards(string fileTypes)
        {
            if (fileTypes == null)
                return null;

            var parts = new List<string>();
            foreach (var fileType in fileTypes.Split(Regexes.EmailSplitChars, StringSplitOptions.RemoveEmptyEntries))
            {
                parts.Add((fileType.Contains("*") || fileType.Contains("?"))
                    ? fileType
                    : "*." + fileType.TrimStart('.')
                );
            }
            return String.Join("|", parts.ToArray());
        }


        #endregion
    }
}
