/*
 * Keeps per-user settings such as filters, throttling and folders in a "<username>.Settings.xml"
 * file, plus scheduling settings in one shared file. Load deserializes the user's file and
 * migrates and saves an unversioned one, or falls back to New, then always attaches scheduling
 * settings read from the shared file, writing defaults there when that file is unusable. Save
 * writes both files. Folder properties store an empty string when given the current application
 * default, so their getters keep following that default, and the ForXmlOnly twins carry the raw
 * fields through XML. In unit test mode files live under the application base directory instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Operations.Logger;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Contracts;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Settings
{
    public class UserSettings : IUserSettings, IThrottlerSettings, IFilterSettings
    {
        private const string SettingsFileNameSuffix = "Settings.xml";
        private const string ActualVersion = "6.7";
        /// <summary>
        /// Resolved through Context.I when the type is first initialized, so that context must be
        /// ready before UserSettings is touched.
        /// </summary>
        private static readonly ILog Log = Context.I.LogManager.GetLog(typeof (UserSettings));
        private string _username;
        private string _folderTemp;
        private string _folderLocalBackup;
        private string _folderRecovery;
        private string _folderCache;

        /// <summary>
        /// Property initializers run before either constructor, and values in a loaded file then
        /// replace them.
        /// </summary>
        public bool ThrottleAlways { get; set; } = true;

        public DayOfWeek ThrottleFromDay { get; set; } = DayOfWeek.Monday;

        public DayOfWeek ThrottleToDay { get; set; } = DayOfWeek.Friday;

        /// <summary>
        /// Times of day are stored as milliseconds since midnight: 8 hours is 28,800,000 and 17
        /// hours is 61,200,000, both well within int range.
        /// </summary>
        public int ThrottleFromTime { get; set; } = (int) TimeSpan.FromHours(8).TotalMilliseconds;

        public int ThrottleToTime { get; set; } = (int) TimeSpan.FromHours(17).TotalMilliseconds;

        /// <summary>
        /// Used for deserialization, so _username is unset; TryLoadFromFile assigns it afterwards.
        /// </summary>
        private UserSettings()
        {
            EnableSSL = true;
            FileFolderRemoveUnchangedEnabled = false;
            FileFolderRemoveDeletedEnabled = false;
        }

        /// <summary>
        /// _username decides which file Save writes to.
        /// </summary>
        private UserSettings(string username)
        {
            _username = username;
            EnableSSL = true;
            SetDefaultFolders();
        }

        /// <summary>
        /// Only makes sure DoNotShowDialogs is a list; it runs after construction, after every load
        /// and after each Save.
        /// </summary>
        private void SetDefaultFolders()
        {
            if (DoNotShowDialogs == null)
            {
                DoNotShowDialogs = new List<string>();
            }
        }

        public static UserSettings New(string username)
        {
            // New settings get the current Version, so Migrate never rewrites their filters;
            // nothing is saved here.
            return new UserSettings(username) { Version = ActualVersion };
        }

        public static UserSettings Load(string username)
        {
            Guard.AgainstNullOrEmpty(username, "username");

            UserSettings userSettings;
            // A missing or unreadable file gives defaults, which reach disk only when Save is
            // called.
            if ((!TryLoadFromFile(username, out userSettings)))
            {
                userSettings = New(username);
            }
            
            userSettings.SetDefaultFolders();
            // Scheduling settings come from the single shared file, never from the user's own
            // file.
            userSettings.SchedulingSettings = LoadSchedulingSettings();

            return userSettings;
        }

        public static ISchedulingSettings LoadSchedulingSettings()
        {
            SchedulingSettings schedulingSettings;

            // In unit test mode the file is never read: fresh defaults are written over it each
            // time, and write errors reach the caller.
            if (UnitTests.Mode || !TryLoadSchedulingSettingsFromFile(out schedulingSettings))
            {
                schedulingSettings = new SchedulingSettings();

                string schedulingSettingsPath = GetFilePath(BackupSchedulingSettingsFileName);
                // Creating an existing directory does nothing, so this is safe to repeat.
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(schedulingSettingsPath));
                using (TextWriter tw = new StreamWriter(schedulingSettingsPath))
                {
                    XmlSerializers.Get(typeof(SchedulingSettings)).Serialize(tw, schedulingSettings);
                }
            }

            return schedulingSettings;
        }

        private static bool TryLoadSchedulingSettingsFromFile(out SchedulingSettings schedulingSettings)
        {
            schedulingSettings = null;

            string fileName = GetFilePath(BackupSchedulingSettingsFileName);
            if (File.Exists(fileName))
            {
                try
                {
                    using (StreamReader reader = new StreamReader(fileName))
                    {
                        schedulingSettings = (SchedulingSettings) XmlSerializers.Get(typeof(SchedulingSettings)).Deserialize(reader);
                    }
                }
                catch (Exception ex)
                {
                    // On failure schedulingSettings stays null, so the caller writes defaults over
                    // the unreadable file.
                    Log.Warn("Cannot deserialize UserSettings [{0}] - {1}", fileName, ex.Message);
                }
            }

            return schedulingSettings != null;
        }
        
        private static bool TryLoadFromFile(string username, out UserSettings userSettings)
        {
            userSettings = null;

            string fileName = GetFilePath(username);
            if (File.Exists(fileName))
            {
                try
                {
                    using (StreamReader reader = new StreamReader(fileName))
                    {
                        // _username is private and not serialized, so it has to be set before
                        // Migrate, whose Save writes to the file named by it.
                        userSettings = (UserSettings)XmlSerializers.Get(typeof(UserSettings)).Deserialize(reader);
                        userSettings._username = username;
                        userSettings.Migrate();
                    }
                }
                catch (Exception ex)
                {
                    // An exception from Migrate is also caught here; userSettings is already
                    // assigned then, so the method still returns true.
                    Log.Warn("Cannot deserialize UserSettings [{0}] - {1}", fileName, ex.Message);
                }
            }

            return userSettings != null;
        }

        const string BackupSchedulingSettingsFileName = "@BackupScheduling.Global";

        public bool StopIfACPowerLost { get; set; }
        
        /// <summary>
        /// Saved in the separate shared file, not inside the user's XML.
        /// </summary>
        [XmlIgnore]
        public ISchedulingSettings SchedulingSettings { get; set; }

        public void Save()
        {
            try
            {
                string userSettingsPath = GetFilePath(_username);
                System.IO.Directory.CreateDirectory(Path.GetDirectoryName(userSettingsPath));
                using (TextWriter tw = new StreamWriter(userSettingsPath))
                {
                    XmlSerializers.Get(typeof(UserSettings)).Serialize(tw, this);
                }
           
                // The scheduling file is rewritten on every Save, and for every user it is the
                // same file.
                using (TextWriter tw = new StreamWriter(GetFilePath(BackupSchedulingSettingsFileName)))
                {
                    XmlSerializers.Get(typeof(SchedulingSettings)).Serialize(tw, SchedulingSettings);
                }
            }
            finally
            {
                // Runs even when writing throws, so DoNotShowDialogs is never left null.
                SetDefaultFolders();
            }
        }

        public static string GetFilePath(string username)
        {
            // For the user "u1" this gives "u1.Settings.xml" in the common application data
            // folder, or under UnitTestsConfig in the base directory in test mode.
            string settingsFilePath = UnitTests.Mode
                ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UnitTestsConfig", username + "." + SettingsFileNameSuffix)
                : Path.Combine(ApplicationSettings.CommonApplicationDataFolder, username + "." + SettingsFileNameSuffix);
            
            return settingsFilePath;

        }

        /// <summary>
        /// An empty value makes Migrate convert the filters to wildcards and then save.
        /// </summary>
        public string Version { get; set; }

        [XmlIgnore]
        public string FolderLocalBackup {
            get
            {
                // An empty field means "use the default", so a later change to
                // LocalBackupFolderDefault is picked up here.
                if (!_folderLocalBackup.IsNullOrEmpty())
                {
                    return _folderLocalBackup;
                }
                return  ApplicationSettings.LocalBackupFolderDefault;
            }
            set
            {
                // Prevent that the value is stored if it is identical to the default value so it can be changed globally.
                _folderLocalBackup = value == ApplicationSettings.LocalBackupFolderDefault ? string.Empty : value;
            }
        }
        
        /// <summary>
        /// Keeps the XML element named FolderLocalBackup, reads the raw field, and writes through
        /// the normalizing setter, so a stored path equal to the default is reduced to empty on
        /// load.
        /// </summary>
        [XmlElement("FolderLocalBackup")]
        public string FolderLocalBackupForXmlOnly
        {
            get { return _folderLocalBackup; }
            set { FolderLocalBackup = value; }
        }

        /// <summary>
        /// Same default fallback and storage rule as FolderLocalBackup, against
        /// RecoveryFolderDefault.
        /// </summary>
        [XmlIgnore]
        public string FolderRecovery
        {
            get
            {
                if (!_folderRecovery.IsNullOrEmpty())
                {
                    return _folderRecovery;
                }
                return ApplicationSettings.RecoveryFolderDefault;
            }
            set
            {
                // Prevent that the value is stored if it is identical to the default value so it can be changed globally.
                _folderRecovery = value == ApplicationSettings.RecoveryFolderDefault ? string.Empty : value;
            }
        }
        
        [XmlElement("FolderRecovery")]
        public string FolderRecoveryForXmlOnly
        {
            get { return _folderRecovery; }
            set { FolderRecovery = value; }
        }

        /// <summary>
        /// Same pattern, falling back to TempFolderDefault.
        /// </summary>
        [XmlIgnore]
        public string FolderTemp
        {
            get
            {
                if (!_folderTemp.IsNullOrEmpty())
                {
                    return _folderTemp;
                }
                return ApplicationSettings.TempFolderDefault;
            }
            set
            {
                // Prevent that the value is stored if it is identical to the default value so it can be changed globally.
                _folderTemp = value == ApplicationSettings.TempFolderDefault ? string.Empty : value;
            }
        }
        
        [XmlElement("FolderTemp")]
        public string FolderTempForXmlOnly
        {
            get { return _folderTemp; }
            set { FolderTemp = value; }
        }
        /// <summary>
        /// Same pattern, falling back to CacheFolderDefault.
        /// </summary>
        [XmlIgnore]
        public string FolderCache
        {
            get
            {
                if (!_folderCache.IsNullOrEmpty())
                {
                    return _folderCache;
                }

                return ApplicationSettings.CacheFolderDefault;
            }
            set
            {
                // Prevent that the value is stored if it is identical to the default value so it can be changed globally.
                _folderCache = value == ApplicationSettings.CacheFolderDefault ? string.Empty : value;
            }
        }

        [XmlElement("FolderCache")]
        public string FolderCacheForXmlOnly
        {
            get { return _folderCache; }
            set { FolderCache = value; }
        }

        public bool IncludeFilterEnabled { get; set; }

        /// <summary>
        /// The XML element keeps the name IncludeFilter, so the file format does not depend on the
        /// property name.
        /// </summary>
        [XmlElement("IncludeFilter")]
        public string IncludeFilesFilter { get; set; }

        public string IncludeFoldersFilter { get; set; }

        public bool ExcludeFilterEnabled { get; set; }

        /// <summary>
        /// Stored under the element name ExcludeFilter.
        /// </summary>
        [XmlElement("ExcludeFilter")]
        public string ExcludeFilesFilter { get; set; }

        public string ExcludeFoldersFilter { get; set; }
        /// <summary>
        /// Kept non-null by SetDefaultFolders even if the file leaves it out.
        /// </summary>
        public List<string> DoNotShowDialogs { get; set; }
        public bool EnableSSL { get; set; }
        public bool ThrottlingEnabled { get; set;}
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
        /// <summary>
        /// Nullable, so an element missing from the file leaves it null instead of 0.
        /// </summary>
        public int? RemoveUnchangedFilesAfterDays { get; set; }
        public bool FileFolderRemoveDeletedEnabled { get; set; }
        public int? RemoveDeletedFilesAfterDays { get; set; }
        public bool BackupOstFiles { get; set; }
        public bool RunMissedTasks { get; set; }
        public bool WakePCToStartTasks { get; set; }
        public bool StartOnACPowerOnly { get; set; }

        /// <summary>
        /// Runs only for files without a Version, and its Save needs _username to be set already.
        /// </summary>
        public void Migrate()
        {
            bool needSave = false;

            if (Version.IsNullOrEmpty())
            {
                MigrateExcludeIncludeFiltersToWildCards();
                Version = ActualVersion;
                needSave = true;
            }

            if (needSave)
            {
                Save();
            }
        }

        private void MigrateExcludeIncludeFiltersToWildCards()
        {
            ExcludeFilesFilter = FileTypesToWildCards(ExcludeFilesFilter);
            IncludeFilesFilter = FileTypesToWildCards(IncludeFilesFilter);
        }

        private string FileTypesToWildCards(string fileTypes)
        {
            if (fileTypes == null)
            {
                return null;
            }

            var newFilterList = new List<string>();
            // Splits on the characters in Regexes.EmailSplitChars and drops empty entries, so an
            // empty filter becomes an empty string.
            string[] filterList = fileTypes.Split(Regexes.EmailSplitChars, StringSplitOptions.RemoveEmptyEntries);
            foreach (string filter in filterList)
            {
                // Any token with * or ? is already a pattern.
                if (filter.Contains("*") || filter.Contains("?"))
                {
                    // It is no pure file extension, so leave it untouched.
                    newFilterList.Add(filter);
                }
                else
                {
                    // "doc" becomes "*.doc" and ".pdf" becomes "*.pdf"; the results are joined
                    // with ";".
                    newFilterList.Add("*." + filter.TrimStart('.'));
                }
            }

            return string.Join(";", newFilterList.ToArray());
        }
    }
}
