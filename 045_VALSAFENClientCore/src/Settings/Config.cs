/*
 * ConfigData is the XML-serialized shape of the client's local settings, with defaults set by
 * field initializers and its constructor. Config wraps it behind pass-through properties and reads
 * and writes it as config.xml under ApplicationSettings.CommonApplicationDataFolder. All Config
 * objects share one static ConfigData reference, so every constructor call replaces the data that
 * Config.Instance also sees. Instance loads the file once on first use. Save writes the file and
 * records its write time, and the reload methods swap in a fresh copy only when the file on disk
 * is newer than that time. LockFlag serializes file access and reloads.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Security.Cryptography;
using DorbeVex.Common.Exceptions;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.SharedContext;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Client.Core.Settings
{
    /// <summary>
    /// The serializer builds the object first and then assigns only the elements it finds, so
    /// properties missing from the XML keep the values from the initializers and the constructor.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlRoot("Config")]
    public class ConfigData
    {
        public bool TurnOffFailOverRecovery { get; set; }
        public bool AutoLogin { get; set; }
        public bool SavePassword { get; set; }
        public StringCollection Logins { get; set; }
        public StringCollection SsoLogins { get; set; }
        public int Width { get; set; }
        public string LastLogin { get; set; }
        public bool Folders { get; set; }
        public bool HideTask { get; set; }
        public int[] Columns { get; set; }
        public bool IsMaximized { get; set; }
        public int FormWidth { get; set; }
        public int FormHeight { get; set; }
        public bool IsFirstLaunch { get; set; }
        public bool ShowWizard { get; set; }
        public bool RunBackupNow { get; set; }
        public long ScannedFilesCount { get; set; }
        public long ScannedFilesSize { get; set; }
        public long BackupSetFilesCount { get; set; }
        public long BackupSetFilesSize { get; set; }
        public long ProtectedFilesCount { get; set; }
        public long ProtectedFilesSize { get; set; }
        public string InstallationId { get; set; }
        public string CurrentLocale { get; set; }
        public string RebrandedDesktopIconName { get; set; }
        public long GcpChunkSizeLimitBytes { get; set; } = 16 * (IntExtensions.KB(256));
        string _maxChunkSize;

        /// <summary>
        /// The chunk size is kept as text in the XML. Config.MaxChunkSize parses it and falls back
        /// to MB(4) when the text is not a number, so a non-numeric value in the file does not stop
        /// loading.
        /// </summary>
        public string MaxChunkSize
        {
            get => _maxChunkSize;
            set => _maxChunkSize = value;
        }

        public string[] BlockHashFileTypes { get; set; } = {".pst", ".qbw", ".db", ".lrcat"};
        public bool EnableBlockHash { get; set; } = true;
        /// <summary>
        /// Verbatim strings keep the backslashes literal, and * acts as a wildcard in both masks.
        /// </summary>
        public string[] ExcludeMasks { get; set; } = {@"C:\Users\*\AppData\*cache*", @"*\thumbs.db"};
        public long MaxFailOverOffsetForUploadFile { get; set; }
        public bool LBEnabled { get; set; }
        public int TimeoutForBatcherFailsMin { get; set; }

        public int TimeoutForBigFileStuckMin { get; set; }
        public int WebFailTimeoutForCancelStuckFileMin { get; set; }
        public int TimeoutForCancelSmallFileMin { get; set; }
        public bool ImitateTransferIssues { get; set; }
        public bool ImitateTransferIssuesMode { get; set; }

        public int[] WebFailTimeoutsForRecoveryMs { get; set; }
        public int RetryVersionRecoveryOnUnknownExceptionTimes { get; set; }
        public int FileFolderWizardSplitterPosition { get; set; }
        public int ClassicViewSplitterPosition { get; set; }
        public bool ProposeSsoFirst { get; set; }
        public bool DoubleCheckDirectUploads { get; set; } = true;
        /// <summary>
        /// Created up front, so Config.SharedCacheSettings is non-null even when the file has no
        /// such element.
        /// </summary>
        public SharedCacheSettings SharedCacheSettings { get; set; } = new SharedCacheSettings();
        public long MaxVssSnapshotSizeBytes { get; set; } = IntExtensions.GB(50); // 50 GB
        public int WriteStatisticsEveryMinutes { get; set; } = 60; // once an hour.

        //this is system writer id from VSS
        public string SystemWriterGuid { get; set; } = "e8132975-6f93-4464-a53e-1050253ae220";

        public string[] ExcludedWritersGuids { get; set; } =
        {
            "76fe1ac4-15f7-4bcd-987e-8e1acb462fb7", // 'Task Scheduler Writer'
            "a65faa63-5ea8-4ebc-9dbd-a0c4db26912a" // 'BITS'
        };

        public bool ForceMicrosoftVssProvider { get; set; } = true;

        /// <summary>
        /// Basic upload http timeout. By default it is 30 minutes, therefore direct upload can piggyback file upload for as many upload time.
        /// </summary>
        public int DirectUploadTimeoutMs { get; set; } = 30 * 60 * 1000;

        /// <summary>
        /// Timeout for the first request (for example, file header). By default it is 5 minutes.
        /// </summary>
        public int DirectUploadInitialRequestTimeoutMs { get; set; } = 5 * 60 * 1000;

        public bool VssEverywhereEnabled { get; set; } = true;
        public string MigrationInstanceId { get; set; }

        /// <summary>
        /// The constructor is internal, so outside this assembly new data comes only from Config or
        /// from deserialization.
        /// </summary>
        internal ConfigData()
        {
            this.TurnOffFailOverRecovery = false;
            // Follows BuildSettings.ShowLogInAutomatically, which returns true.
            AutoLogin = BuildSettings.ShowLogInAutomatically;
            SavePassword = false;
            Logins = new StringCollection();
            SsoLogins = new StringCollection();
            Width = 200;
            LastLogin = string.Empty;
            Folders = false;
            HideTask = false;
            Columns = new[] {45, 300, 95, 100, 350, 120};
            IsMaximized = true;
            FormWidth = 0;
            FormHeight = 0;
            IsFirstLaunch = true;
            ShowWizard = true;
            RunBackupNow = true;
            ScannedFilesSize = 0;
            ScannedFilesCount = 0;
            BackupSetFilesCount = 0;
            BackupSetFilesSize = 0;
            ProtectedFilesCount = 0;
            ProtectedFilesSize = 0;
            InstallationId = string.Empty;
            // Defaults to ApplicationSettings.ApplicationCaptionEmbedded.
            this.RebrandedDesktopIconName = ApplicationSettings.ApplicationCaptionEmbedded;
            // Stored as the decimal text of MB(4), matching the fallback in Config.MaxChunkSize.
            MaxChunkSize = IntExtensions.MB(4).ToString();
            this.MaxFailOverOffsetForUploadFile = IntExtensions.MB(100);
            // Two days minus two hours is 46 hours, so the default is 2760 minutes.
            TimeoutForBatcherFailsMin = (int) (TimeSpan.FromDays(2) - TimeSpan.FromHours(2)).TotalMinutes;
            TimeoutForBigFileStuckMin = 15;
            // One day, which is 1440 minutes.
            this.WebFailTimeoutForCancelStuckFileMin = (int) TimeSpan.FromDays(1).TotalMinutes;
            this.TimeoutForCancelSmallFileMin = 5;
            LBEnabled = true;
            // Three recovery waits in milliseconds: 60000 (1 minute), 300000 (5 minutes) and
            // 1200000 (20 minutes).
            WebFailTimeoutsForRecoveryMs = new[] {60000, 5 * 60 * 1000, 20 * 60 * 1000};
            this.RetryVersionRecoveryOnUnknownExceptionTimes = 3;
            // The splitter defaults come from Config's constants, so Config's nullable splitter
            // properties read them back as null until the user moves a splitter.
            this.FileFolderWizardSplitterPosition = Config.FileFolderWizardSplitterPositionDefault;
            this.ClassicViewSplitterPosition = Config.ClassicViewSplitterPositionDefault;
        }

        #region Serialization

        /// <summary>
        /// Opens the file read-only with FileShare.Read so other readers are not blocked. A missing
        /// file or malformed XML throws, and Config.Load catches that.
        /// </summary>
        public static ConfigData Load(string configFileName)
        {
            using (var fs = new FileStream(configFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return (ConfigData) XmlSerializers.Get(typeof(ConfigData)).Deserialize(fs);
            }
        }

        /// <summary>
        /// FileMode.Create replaces any existing file. The empty prefix mapping keeps the
        /// serializer from adding xsi and xsd namespace declarations to the root element. The
        /// writer omits the XML declaration and indents the output.
        /// </summary>
        public static void Save(string fileName, ConfigData configData)
        {
            using (var fs = new FileStream(fileName, FileMode.Create))
            {
                var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                ns.Add("", "");
                using (var writer = System.Xml.XmlWriter.Create(fs,
                    new System.Xml.XmlWriterSettings {OmitXmlDeclaration = true, Indent = true}))
                {
                    XmlSerializers.Get(typeof(ConfigData)).Serialize(writer, configData, ns);
                }
            }
        }

        /// <summary>
        /// Ignores null or empty names, and any name already present under case-insensitive ordinal
        /// comparison. For example, with "Admin" stored, adding "admin" changes nothing. New names
        /// are appended at the end.
        /// </summary>
        public void AddLogin(string login)
        {
            if (String.IsNullOrEmpty(login))
                return;

            foreach (string l in this.Logins)
            {
                if (l.Equals(login, StringComparison.OrdinalIgnoreCase))
                    return;
            }

            this.Logins.Add(login);
        }

        #endregion

        /// <summary>
        /// XmlSerializer calls ShouldSerialize methods by name to decide whether to write the
        /// matching element. ImitateTransferIssues is written when either flag is set, so with only
        /// the Mode flag true the file still carries ImitateTransferIssues as false.
        /// </summary>
        public bool ShouldSerializeImitateTransferIssues()
        {
            return ImitateTransferIssues || ImitateTransferIssuesMode;
        }

        /// <summary>
        /// The Mode flag is written only when true. When both flags are false, neither element
        /// appears in the file.
        /// </summary>
        public bool ShouldSerializeImitateTransferIssuesMode()
        {
            return ImitateTransferIssuesMode;
        }
    }

    public class Config
    {
        /// <summary>
        /// A bare file name; GetConfigFileName combines it with the common application data folder.
        /// </summary>
        const string FileName = @"config.xml";

        /// <summary>
        /// Taken by Load, Save and both reload methods, so reading, writing and swapping the data
        /// do not interleave.
        /// </summary>
        static readonly object LockFlag = new object();
        /// <summary>
        /// Marked volatile, so a reference swapped in by a reload is visible to readers on other
        /// threads without taking LockFlag.
        /// </summary>
        static volatile ConfigData _appConfigData;
        /// <summary>
        /// Holds the config.xml write time as of the last successful load or save done here. A
        /// newer time on disk means the file has changed.
        /// </summary>
        static DateTime _lastModificationTimeUtc = DateTime.MinValue.ToUniversalTime();
        /// <summary>
        /// Records when IsConfigModified last ran. It starts far in the past, so the first
        /// ReloadIfModifiedAfterTimeout call always checks the file.
        /// </summary>
        static DateTime _lastAccessTimeUtc = DateTime.MinValue.ToUniversalTime();

        /// <summary>
        /// Lazy's default thread-safe mode runs this factory once. Load may return null, which the
        /// private constructor turns into defaults.
        /// </summary>
        static readonly Lazy<Config> _instance = new Lazy<Config>(() => { return new Config(Load()); });

        /// <summary>
        /// A stored value equal to this constant is reported as null by
        /// FileFolderWizardSplitterPosition.
        /// </summary>
        public const int FileFolderWizardSplitterPositionDefault = 200;
        public const int ClassicViewSplitterPositionDefault = 200;

        /// <summary>
        /// Replaces the shared static data with fresh defaults, discarding whatever Instance had
        /// loaded.
        /// </summary>
        public Config()
        {
            _appConfigData = new ConfigData();
        }

        /// <summary>
        /// Used by Instance. A null from Load, caused by no file, a load error or unit-test mode,
        /// becomes defaults.
        /// </summary>
        Config(ConfigData data)
        {
            _appConfigData = data ?? new ConfigData();
        }

        /// <summary>
        /// Plain properties like this one read or write the current shared ConfigData directly.
        /// Changes reach disk only when Save is called.
        /// </summary>
        public bool AutoLogin
        {
            get { return _appConfigData.AutoLogin; }
            set { _appConfigData.AutoLogin = value; }
        }
        public bool TurnOffFailOverRecovery
        {
            get { return _appConfigData.TurnOffFailOverRecovery; }
            set { _appConfigData.TurnOffFailOverRecovery = value; }
        }

        public bool SavePassword
        {
            get { return _appConfigData.SavePassword; }
            set { _appConfigData.SavePassword = value; }
        }

        public StringCollection Logins
        {
            get { return _appConfigData.Logins; }
            set { _appConfigData.Logins = value; }
        }
        public StringCollection SsoLogins
        {
            get { return _appConfigData.SsoLogins; }
            set { _appConfigData.SsoLogins = value; }
        }

        public int Width
        {
            get { return _appConfigData.Width; }
            set { _appConfigData.Width = value; }
        }

        public string LastLogin
        {
            get { return _appConfigData.LastLogin; }
            set { _appConfigData.LastLogin = value; }
        }

        public bool Folders
        {
            get { return _appConfigData.Folders; }
            set { _appConfigData.Folders = value; }
        }

        public bool HideTask
        {
            get { return _appConfigData.HideTask; }
            set { _appConfigData.HideTask = value; }
        }

        public int[] Columns
        {
            get { return _appConfigData.Columns; }
            set { _appConfigData.Columns = value; }
        }

        public bool IsMaximized
        {
            get { return _appConfigData.IsMaximized; }
            set { _appConfigData.IsMaximized = value; }
        }

        public int FormWidth
        {
            get { return _appConfigData.FormWidth; }
            set { _appConfigData.FormWidth = value; }
        }

        public int FormHeight
        {
            get { return _appConfigData.FormHeight; }
            set { _appConfigData.FormHeight = value; }
        }

        public bool IsFirstLaunch
        {
            get { return _appConfigData.IsFirstLaunch; }
            set { _appConfigData.IsFirstLaunch = value; }
        }

        public bool ShowWizard
        {
            get { return _appConfigData.ShowWizard; }
            set { _appConfigData.ShowWizard = value; }
        }

        public bool RunBackupNow
        {
            get { return _appConfigData.RunBackupNow; }
            set { _appConfigData.RunBackupNow = value; }
        }

        public long ScannedFilesCount
        {
            get { return _appConfigData.ScannedFilesCount; }
            set { _appConfigData.ScannedFilesCount = value; }
        }

        public long ScannedFilesSize
        {
            get { return _appConfigData.ScannedFilesSize; }
            set { _appConfigData.ScannedFilesSize = value; }
        }

        public long BackupSetFilesCount
        {
            get { return _appConfigData.BackupSetFilesCount; }
            set { _appConfigData.BackupSetFilesCount = value; }
        }

        public long BackupSetFilesSize
        {
            get { return _appConfigData.BackupSetFilesSize; }
            set { _appConfigData.BackupSetFilesSize = value; }
        }

        public long ProtectedFilesCount
        {
            get { return _appConfigData.ProtectedFilesCount; }
            set { _appConfigData.ProtectedFilesCount = value; }
        }

        public long ProtectedFilesSize
        {
            get { return _appConfigData.ProtectedFilesSize; }
            set { _appConfigData.ProtectedFilesSize = value; }
        }

        public long MaxFailOverOffsetForUploadFile
        {
            get { return _appConfigData.MaxFailOverOffsetForUploadFile; }
            set { _appConfigData.MaxFailOverOffsetForUploadFile = value; }
        }

        public int TimeoutForBatcherFailsMin
        {
            get { return _appConfigData.TimeoutForBatcherFailsMin; }
            set { _appConfigData.TimeoutForBatcherFailsMin = value; }
        }

        /// <summary>
        /// Exposed under a longer name than the LBEnabled element that holds it in the XML.
        /// </summary>
        public bool LocalBackupEnabled
        {
            get { return _appConfigData.LBEnabled; }
            set { _appConfigData.LBEnabled = value; }
        }

        public int TimeoutForBigFileStuckMin
        {
            get { return _appConfigData.TimeoutForBigFileStuckMin; }
            set { _appConfigData.TimeoutForBigFileStuckMin = value; }
        }

        public int WebFailTimeoutForCancelStuckFileMin
        {
            get { return _appConfigData.WebFailTimeoutForCancelStuckFileMin; }
            set { _appConfigData.WebFailTimeoutForCancelStuckFileMin = value; }
        }

        public int TimeoutForCancelSmallFileMin
        {
            get { return _appConfigData.TimeoutForCancelSmallFileMin; }
            set { _appConfigData.TimeoutForCancelSmallFileMin = value; }
        }

        public int[] WebFailTimeoutsForRecoveryMs
        {
            get { return _appConfigData.WebFailTimeoutsForRecoveryMs; }
            set { _appConfigData.WebFailTimeoutsForRecoveryMs = value; }
        }

        public bool ProposeSsoFirst
        {
            get { return _appConfigData.ProposeSsoFirst; }
            set { _appConfigData.ProposeSsoFirst = value; }
        }

        /// <summary>
        /// Read-only here, so these two flags change only through the file.
        /// </summary>
        public bool ImitateTransferIssuesMode => _appConfigData.ImitateTransferIssuesMode;

        public bool ImitateTransferIssues => _appConfigData.ImitateTransferIssues;

        /// <summary>
        /// The id is stored as Base64 text encrypted with machine-scope DPAPI. A null or empty
        /// stored value reads as Guid.Empty without generating a new id, because
        /// FromProtectedString returns Empty in that case instead of throwing.
        /// </summary>
        public Guid InstallationId { 
            get
            {
                Guid result = default(Guid);
                try
                {
                    result = _guidProtector.FromProtectedString(_appConfigData.InstallationId);
                }
                catch (ConfigurationProtectionException e)
                {
                    try
                    {
                        SysLog.Info("Error decrypting the protected string, trying to parse guid as it is");
                        // Guid.Parse throws on anything that is not a GUID, and the empty catch
                        // leaves result at its default.
                        result = Guid.Parse(_appConfigData.InstallationId);
                    }
                    catch
                    {
                        //ignore
                    }
                    // Reached when neither decryption nor plain parsing produced a value, so a new
                    // id replaces the unreadable one.
                    if (result == default(Guid))
                    {
                        SysLog.Error(e, "Installation ID decryption and reading error. New guid returned" );
                        result = Guid.NewGuid();
                    }

                    // The setter re-encrypts the value and Save writes the file at once, so later
                    // reads decrypt without this fallback. Reading this property can therefore
                    // write config.xml, and a failed save is only logged.
                    InstallationId = result;
                    Save();
                }

                return result;
            } 
            set
            {
                // An empty GUID or a protection failure stores an empty string, which later reads
                // back as Guid.Empty.
                _appConfigData.InstallationId = _guidProtector.ToProtectedString(value);
            }
        }

        public bool EnableBlockHash => _appConfigData.EnableBlockHash;

        public string CurrentLocale
        {
            get
            {
                // The only property here that refreshes from disk, at most once per
                // _minRefreshInterval. A reload replaces all in-memory values, so unsaved changes
                // made through other setters are lost if the file on disk is newer.
                ReloadIfModifiedAfterTimeout();
                return _appConfigData.CurrentLocale;
            }
            set { _appConfigData.CurrentLocale = value; }
        }

        public long MaxChunkSize
        {
            get
            {
                // A numeric string yields its value, while null or text such as "abc" falls back
                // to MB(4).
                if (!Int64.TryParse(_appConfigData.MaxChunkSize, out long result))
                {
                    result = IntExtensions.MB(4); //4 MB
                }

                return result;
            }
            set
            {
                // Zero or negative input is stored as MB(4), so a value set through this setter
                // never reads back as non-positive.
                _appConfigData.MaxChunkSize = value <= 0 ? IntExtensions.MB(4).ToString() : value.ToString();
            }
        }

        public string RebrandedDesktopIconName
        {
            get { return _appConfigData.RebrandedDesktopIconName; }
            set { _appConfigData.RebrandedDesktopIconName = value;}
        }

        public int RetryVersionRecoveryOnUnknownExceptionTimes
        {
            get { return _appConfigData.RetryVersionRecoveryOnUnknownExceptionTimes; }
            set { _appConfigData.RetryVersionRecoveryOnUnknownExceptionTimes = value; }
        }

        /// <summary>
        /// Null means the default position. A stored 200 reads as null and null stores 200, so
        /// setting 200 also reads back as null, while 250 round-trips as 250.
        /// </summary>
        public int? FileFolderWizardSplitterPosition
        {
            get
            {
                return _appConfigData.FileFolderWizardSplitterPosition == FileFolderWizardSplitterPositionDefault
                    ? (int?) null
                    : _appConfigData.FileFolderWizardSplitterPosition;
            }
            set { _appConfigData.FileFolderWizardSplitterPosition = value ?? FileFolderWizardSplitterPositionDefault; }
        }

        public int? ClassicViewSplitterPosition
        {
            get
            {
                return _appConfigData.ClassicViewSplitterPosition == ClassicViewSplitterPositionDefault
                    ? (int?) null
                    : _appConfigData.ClassicViewSplitterPosition;
            }
            set { _appConfigData.ClassicViewSplitterPosition = value ?? ClassicViewSplitterPositionDefault; }
        }

        public long GcpChunkSizeLimitBytes { get => _appConfigData.GcpChunkSizeLimitBytes;
            set => _appConfigData.GcpChunkSizeLimitBytes = value;
        }

        public string[] BlockHashFileTypes
        {
            get => _appConfigData.BlockHashFileTypes;
            set => _appConfigData.BlockHashFileTypes = value;
        }

        public string[] ExcludeMasks
        {
            get => _appConfigData.ExcludeMasks;
            set => _appConfigData.ExcludeMasks = value;
        }

        /// <summary>
        /// Returns the live object, so changes made to it are part of what Save writes next.
        /// </summary>
        public SharedCacheSettings SharedCacheSettings => _appConfigData.SharedCacheSettings;

        public bool DoubleCheckDirectUploads
        {
            get => _appConfigData.DoubleCheckDirectUploads;
            set => _appConfigData.DoubleCheckDirectUploads = value;
        }

        public long MaxVssSnapshotSizeBytes
        {
            get => _appConfigData.MaxVssSnapshotSizeBytes;
            set => _appConfigData.MaxVssSnapshotSizeBytes = value;
        }

        /// <summary>
        /// How often to write a statistic. 
        /// </summary>
        public int WriteStatisticsEveryMinutes
        {
            get => _appConfigData.WriteStatisticsEveryMinutes;
            set => _appConfigData.WriteStatisticsEveryMinutes = value;
        }

        public string SystemWriterGuid
        {
            get => _appConfigData.SystemWriterGuid;
            set => _appConfigData.SystemWriterGuid = value;
        }

        public string[] ExcludedWritersGuids
        {
            get => _appConfigData.ExcludedWritersGuids;
            set => _appConfigData.ExcludedWritersGuids = value;
        }

        public bool ForceMicrosoftVssProvider { 
            get => _appConfigData.ForceMicrosoftVssProvider;
            set => _appConfigData.ForceMicrosoftVssProvider = value; }

        /// <summary>
        /// The first access runs Load through the Lazy factory, and every later access returns that
        /// same object.
        /// </summary>
        public static Config Instance => _instance.Value;

        public int DirectUploadTimeoutMs => _appConfigData.DirectUploadTimeoutMs;
        public int DirectUploadInitialRequestTimeoutMs => _appConfigData.DirectUploadInitialRequestTimeoutMs;
        public bool VssEverywhereEnabled { get => _appConfigData.VssEverywhereEnabled;
            set => _appConfigData.VssEverywhereEnabled = value; }

        /// <summary>
        /// The id this installation's migration artifacts are filed under; made and saved on the
        /// first read.
        /// </summary>
        public Guid MigrationInstanceId
        {
            get
            {
                Guid result;
                // Missing, malformed or Guid.Empty text gets a fresh GUID, which is saved at once.
                // Unlike InstallationId, this id is stored as plain text.
                if (!Guid.TryParse(_appConfigData.MigrationInstanceId, out result) || result == Guid.Empty)
                {
                    result = Guid.NewGuid();
                    _appConfigData.MigrationInstanceId = result.ToString();
                    Save();
                }
                return result;
            }
        }

        static string GetConfigFileName()
        {
            return Path.Combine(ApplicationSettings.CommonApplicationDataFolder, FileName);
        }

        /// <summary>
        /// Uses machine-scope DPAPI, so the stored id decrypts under any account on the same
        /// machine but not on another machine.
        /// </summary>
        private readonly GuidProtector _guidProtector = new GuidProtector(new MachineProtector(DataProtectionScope.LocalMachine));

        /// <summary>
        /// Returns null instead of throwing, so both the constructor and the reload paths can
        /// substitute defaults.
        /// </summary>
        static ConfigData Load()
        {
            // Unit-test mode never touches the disk and ends up with defaults.
            if (UnitTests.Mode)
                return null;
            
            ConfigData configData = null;
            try
            {
                string fileName = GetConfigFileName();
                if (File.Exists(fileName)) //skip locking if we don't have config file. 
                {
                    lock (LockFlag)
                    {
                        configData = ConfigData.Load(fileName);
                        _lastModificationTimeUtc = File.GetLastWriteTimeUtc(fileName);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including malformed XML, is logged and leaves configData null.
                // _lastModificationTimeUtc is then left unchanged.
                SysLog.Error(e, "Failed to load config");
            }

            return configData;
        }

        /// <summary>
        /// Throttle for ReloadIfModifiedAfterTimeout: the file is checked at most once every 20
        /// seconds.
        /// </summary>
        readonly TimeSpan _minRefreshInterval = TimeSpan.FromSeconds(20);

        public void AddLogin(string login)
        {
            _appConfigData.AddLogin(login);
        }

        /// <summary>
        /// Errors are logged and not thrown, so callers receive no signal that the write failed.
        /// </summary>
        public void Save()
        {   
            string configFileName = GetConfigFileName();
            lock (LockFlag)
            {
                try
                {
                    ConfigData.Save(configFileName, _appConfigData);
                    // Recording the new write time keeps IsConfigModified from treating this
                    // process's own write as an outside change.
                    _lastModificationTimeUtc = File.GetLastWriteTimeUtc(configFileName);
                }
                catch (Exception e)
                {
                    SysLog.Error(e, @"Failed to save config");
                }
            }
        }

        /// <summary>
        /// Returns true only when the file exists and its write time is later than the one last
        /// recorded. A missing file or an error reading the time gives false. It also stamps
        /// _lastAccessTimeUtc, which is what throttles ReloadIfModifiedAfterTimeout.
        /// </summary>
        bool IsConfigModified()
        {
            //this should be called under lock
            _lastAccessTimeUtc = DateTime.UtcNow;

            string configFileName = GetConfigFileName();

            try
            {
                if (File.Exists(configFileName) && File.GetLastWriteTimeUtc(configFileName) > _lastModificationTimeUtc)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                SysLog.Error(e, "Cannot determine config modification time");
            }
            return false;
        }

        /// <summary>
        /// Checks the file on every call, with no throttling.
        /// </summary>
        public void ReloadIfModified()
        {
            lock (LockFlag)
            {
                if (IsConfigModified())
                {
                    // Load takes LockFlag again, but C# lock is reentrant on the same thread, so
                    // this nested call does not deadlock. After a failed load the data resets to
                    // defaults and the recorded time stays old, so the next check reports the file
                    // as modified again and retries.
                    ConfigData configData = Load();
                    if (configData == null)
                        configData = new ConfigData();
                    _appConfigData = configData;
                }
            }
        }

        /// <summary>
        /// Works like ReloadIfModified but skips the disk check when the previous check was under
        /// 20 seconds ago. For example, with a check at T, a call at T+10 s is skipped and a call
        /// at T+25 s checks again.
        /// </summary>
        public void ReloadIfModifiedAfterTimeout()
        {
            lock (LockFlag)
            {
                //this is for performance.
                if ((DateTime.UtcNow - _lastAccessTimeUtc) > _minRefreshInterval)
                {
                    if (IsConfigModified())
                    {
                        ConfigData configData = Load();
                        if (configData == null)
                            configData = new ConfigData();
                        _appConfigData = configData;
                    }
                }
            }
        }
    }
}
