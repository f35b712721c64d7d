using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Operations.Logger;
using VALSAFEN.Client.Core.Settings.Xml;
using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace VALSAFEN.Client.Core.Settings
{
    /// <summary>
    /// Application-wide settings read from the appSettings section of the running program's
    /// config file (APP_NAME.exe.config) through AppConfigFile. Every member reads its key on
    /// each access, so Reload makes a rewritten file take effect. A missing key, or a program
    /// without a config file, gives the member's default.
    /// </summary>
    public static partial class ApplicationSettings
    {
        private const string ApplicationDataFolderName = "VALSAFEN";

        private static readonly object Sync = new object();
        private static AppConfigFile _appConfig;
        private static bool _loaded;

        /// <summary>
        /// The config file of the running program, or null when it has none.
        /// </summary>
        public static AppConfigFile AppConfig
        {
            get
            {
                lock (Sync)
                {
                    if (!_loaded)
                    {
                        _loaded = true;
                        string path = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                        _appConfig = File.Exists(path) ? new AppConfigFile(path, new NullLogger()) : null;
                    }

                    return _appConfig;
                }
            }
        }

        /// <summary>
        /// Drops the parsed file, so the next read loads it again.
        /// </summary>
        public static void Reload()
        {
            lock (Sync)
            {
                _appConfig = null;
                _loaded = false;
            }
        }

        /// <summary>
        /// The value of the key, or defaultValue when the key is not set.
        /// </summary>
        public static string GetSettings(string defaultValue, string key)
        {
            string value = AppConfig?.GetValue<string>(key);
            return value ?? defaultValue;
        }

        private static bool GetBool(string key, bool defaultValue = false)
        {
            return bool.TryParse(GetSettings(null, key), out bool value) ? value : defaultValue;
        }

        private static int GetInt(string key, int defaultValue)
        {
            return int.TryParse(GetSettings(null, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        private static long GetLong(string key, long defaultValue)
        {
            return long.TryParse(GetSettings(null, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out long value) ? value : defaultValue;
        }

        private static double GetDouble(string key, double defaultValue)
        {
            return double.TryParse(GetSettings(null, key), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;
        }

        /// <summary>
        /// Commas, semicolons and spaces separate; empty pieces are dropped.
        /// </summary>
        private static string[] GetList(string key, string defaultValue)
        {
            return GetSettings(defaultValue, key).Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static bool ListHasExtension(string key, string defaultValue, string extension)
        {
            if (string.IsNullOrEmpty(extension))
                return false;

            extension = extension.TrimStart('.');
            return GetList(key, defaultValue).Any(item => item.TrimStart('.').Equals(extension, StringComparison.OrdinalIgnoreCase));
        }

        private static Color GetColor(string key, Color defaultValue)
        {
            string value = GetSettings(null, key);
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            try
            {
                return ColorTranslator.FromHtml(value);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        #region Folders

        /// <summary>
        /// The folder of the installed program.
        /// </summary>
        public static string ApplicationFolder => Context.I.ApplicationFolder;

        /// <summary>
        /// %ProgramData%\VALSAFEN: databases, settings and rebranding files. The key
        /// CommonApplicationDataFolder (environment variables expanded) puts it elsewhere.
        /// </summary>
        public static string CommonApplicationDataFolder
        {
            get
            {
                string folder = GetSettings(null, "CommonApplicationDataFolder");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationDataFolderName)
                    : Environment.ExpandEnvironmentVariables(folder);
            }
        }

        public static string LogsFolder => Path.Combine(CommonApplicationDataFolder, "logs");

        public static string CacheFolderDefault => Path.Combine(CommonApplicationDataFolder, "cache");

        public static string TempFolderDefault => Path.Combine(CommonApplicationDataFolder, "temp");

        public static string RecoveryFolderDefault => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), GetSettings("Recovery", "DefaultRecoveryFolder"));

        public static string LocalBackupFolderDefault => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), GetSettings("LocalBackup", "DefaultLocalBackupFolder"));

        public static string RecoveryFolder => GetSettings(RecoveryFolderDefault, "RecoveryFolder");

        public static string LocalBackupFolder => GetSettings(LocalBackupFolderDefault, "LocalBackupFolder");

        public static string CsvReportsFolderFor(string userName) => Path.Combine(CommonApplicationDataFolder, "reports", userName);

        public static string CsvErrorReportsFolderFor(string userName) => Path.Combine(CsvReportsFolderFor(userName), "errors");

        public static int CsvReportsKeepLast => GetInt("CsvReportsKeepLast", 10);

        public static string LiveProtectIcon => Path.Combine(ApplicationFolder, GetSettings(@"images\LiveProtect.ico", "LiveProtectIcon"));

        public static string LocalBackupBackgroundImage => Path.Combine(ApplicationFolder, GetSettings(@"images\LocalBackupBackground.png", "LocalBackupBackgroundImage"));

        #endregion

        #region Product, version and build

        public static string ApplicationName => GetSettings("Online Backup", "ApplicationName");

        public static string ApplicationCaption => GetSettings(ApplicationName, "ApplicationCaption");

        public static string ApplicationCaptionEmbedded => GetSettings(ApplicationCaption, "ApplicationCaptionEmbedded");

        public static string BuildTypeString => GetSettings("Generic", "BuildType");

        public static bool IsGeneric => BuildTypeString.Equals("Generic", StringComparison.OrdinalIgnoreCase);

        public static string CustomerTypeCode => GetSettings(null, "CustomerTypeCode");

        public static string CustomerTypeCodeBusiness => GetSettings(null, "CustomerTypeCodeBusiness");

        public static string ReferralCode => GetSettings(null, "ReferralCode");

        public static string ReferralCodeBusiness => GetSettings(null, "ReferralCodeBusiness");

        public static string EnvironmentName => GetSettings(null, "EnvironmentName");

        /// <summary>
        /// The version of the program that runs (its entry assembly, else this library).
        /// </summary>
        public static Version Version => (Assembly.GetEntryAssembly() ?? typeof(ApplicationSettings).Assembly).GetName().Version;

        public static string VersionString => Version.ToString();

        public static Version CompatibleBaremetalVersion => Version.TryParse(GetSettings(null, "CompatibleBaremetalVersion"), out Version version) ? version : new Version(1, 0, 0);

        public static Operations.Logger.LogLevel LogLevelE => Enum.TryParse(GetSettings(null, "LogLevel"), true, out Operations.Logger.LogLevel level) ? level : Operations.Logger.LogLevel.Info;

        public static string ViewModeSystem => GetSettings("SYSTEM", "ViewModeSystem");

        public static string TimeFormat => GetSettings("hh:mm tt", "TimeFormat");

        public static string LongDateFormat => GetSettings("dddd dd MMMM yyyy", "LongDateFormat");

        /// <summary>
        /// Reads the "/ENDTIME:time" part that the scheduler adds to a task's arguments (today at
        /// that time); DateTime.MinValue when there is none.
        /// </summary>
        public static DateTime GetEndTimeFromString(string arguments)
        {
            const string marker = "/ENDTIME:";
            int index = arguments?.IndexOf(marker, StringComparison.OrdinalIgnoreCase) ?? -1;
            if (index < 0)
                return DateTime.MinValue;

            string value = arguments.Substring(index + marker.Length);
            int end = value.IndexOf('/');
            if (end >= 0)
                value = value.Substring(0, end);

            return DateTime.TryParse(value, out DateTime time) ? time : DateTime.MinValue;
        }

        #endregion

        #region Server addresses and links

        public static string UrlInfiniscale => GetSettings(null, "UrlInfiniscale");
        public static string AwsS3ServiceUrl => GetSettings(null, "AwsS3ServiceUrl");

        public static string UrlCentralManagement => GetSettings(null, "UrlCentralManagement");

        public static string UrlEmailRelay => GetSettings(null, "UrlEmailRelay");

        public static string UrlRebranding => GetSettings(null, "UrlRebranding");

        public static string UrlSsoHost => GetSettings(null, "UrlSsoHost");

        public static string UrlMyAccountPage => GetSettings(string.Empty, "UrlMyAccountPage");

        public static string UrlUpgrade => GetSettings(string.Empty, "UrlUpgrade");

        public static string UrlForgetPasswordPage => GetSettings(null, "UrlForgetPasswordPage");

        public static string UrlOnlineSupport => GetSettings(null, "UrlOnlineSupport");

        public static string UrlBaremetalRecoveryManual => GetSettings(null, "UrlBaremetalRecoveryManual");

        public static string UrlDownloadWindowsADK => GetSettings(null, "UrlDownloadWindowsADK");

        public static string UrlHDMManual => GetSettings(null, "UrlHDMManual");

        public static string UrlSupportChatLink => GetSettings(null, "UrlSupportChatLink");

        public static string UrlSupportFaqLink => GetSettings(null, "UrlSupportFaqLink");

        public static string UrlSupportHelpVideosLink => GetSettings(null, "UrlSupportHelpVideosLink");

        public static string UrlSupportKnowledgebaseLink => GetSettings(null, "UrlSupportKnowledgebaseLink");

        public static string UrlSupportSubmitTicketLink => GetSettings(null, "UrlSupportSubmitTicketLink");

        /// <summary>
        /// The remote-control hub (SignalR) the service connects each signed-in account to.
        /// </summary>
        public static string UrlRemoteControlHub => GetSettings(null, "UrlRemoteControlHub");

        public static string ExchangeAuthMethod => GetSettings(null, "ExchangeAuthMethod");

        #endregion

        #region Switches

        public static bool TrialAccountCreation => GetBool("TrialAccountCreation");

        public static bool EnableManageDevice => GetBool("EnableManageDevice");

        public static bool EnableVssForImageStream => GetBool("EnableVssForImageStream", true);

        public static bool ExcludeDfsPrivate => GetBool("ExcludeDfsPrivate", true);

        public static bool DisableCloudFailover => GetBool("DisableCloudFailover");

        public static bool DoNotScanByDefault => GetBool("DoNotScanByDefault");

        public static bool PollRemotePolicy => GetBool("PollRemotePolicy", true);

        public static bool RunUploadAgentWithHighestPrivileges => GetBool("RunUploadAgentWithHighestPrivileges");

        public static bool UseCacheOnCloudExclude => GetBool("UseCacheOnCloudExclude");

        public static bool UseDirectDownloadUrl => GetBool("UseDirectDownloadUrl");

        public static bool ForceFullUIIfNewBackupPolicies => GetBool("ForceFullUIIfNewBackupPolicies");

        public static bool ForceToShowBareMetal => GetBool("ForceToShowBareMetal");

        public static bool QAAContextMenuToToolBar => GetBool("QAAContextMenuToToolBar");

        public static bool IntegrateAdvancedWizardToHomePage => GetBool("IntegrateAdvancedWizardToHomePage");

        public static bool IntegrateExchangeWizardToHomePage => GetBool("IntegrateExchangeWizardToHomePage");

        public static bool IntegrateFfWizardToHomePage => GetBool("IntegrateFfWizardToHomePage");

        public static bool IntegrateMsSqlWizardToHomePage => GetBool("IntegrateMsSqlWizardToHomePage");

        public static bool IntegrateOptionsToHomePage => GetBool("IntegrateOptionsToHomePage");

        public static bool IntegrateWinFormsToHomePage => GetBool("IntegrateWinFormsToHomePage");

        /// <summary>
        /// A storage type that replaces the account's own; null when not set.
        /// </summary>
        public static StorageType? OverrideStorageType => Enum.TryParse(GetSettings(null, "OverrideStorageType"), true, out StorageType type) ? type : (StorageType?)null;

        #endregion

        #region Tuning

        /// <summary>
        /// An upper bound for the account's backup threads; null when not set.
        /// </summary>
        public static int? BackupThreadsLimit
        {
            get
            {
                int limit = GetInt("BackupThreadsLimit", 0);
                return limit > 0 ? limit : (int?)null;
            }
        }

        public static int HashesThreadLimit => GetInt("HashesThreadLimit", Environment.ProcessorCount);

        public static int RecoveryBatchSize => GetInt("RecoveryBatchSize", 1000);

        public static int RecoveryProcessorBatchSize => GetInt("RecoveryProcessorBatchSize", 100);

        public static int GetConfirmBatchSize() => GetInt("ConfirmBatchSize", 1000);

        public static int LiveProtectReloadBackupsetInterval => GetInt("LiveProtectReloadBackupsetInterval", 60000);

        public static long StreamRecoverThreshold => GetLong("StreamRecoverThreshold", 100L * 1024 * 1024);

        public static long IntelliCacheFloorThreshold => GetLong("IntelliCacheFloorThreshold", 1024L * 1024);

        public static long IntelliCacheCeilingThreshold => GetLong("IntelliCacheCeilingThreshold", 1024L * 1024 * 1024);

        public static double MigrationDiffValidHours => GetDouble("MigrationDiffValidHours", 24);

        public static double MigrationRecoveryFreshHours => GetDouble("MigrationRecoveryFreshHours", 24);

        public static int DirectUploadRetries => GetInt("DirectUploadRetries", 5);

        public static int DirectUploadRetriesFirstDelayMs => GetInt("DirectUploadRetriesFirstDelayMs", 1000);

        public static double DirectUploadRetriesDelayMultiplier => GetDouble("DirectUploadRetriesDelayMultiplier", 2);

        public static int ProtectRetries => GetInt("ProtectRetries", 5);

        public static int ProtectRetriesFirstDelayMs => GetInt("ProtectRetriesFirstDelayMs", 1000);

        public static double ProtectRetriesDelayMultiplier => GetDouble("ProtectRetriesDelayMultiplier", 2);

        public static bool BadInternetSimulate => GetBool("BadInternetSimulate");

        public static bool ProtectBadInternetSimulate => GetBool("ProtectBadInternetSimulate");

        public static double BadInternetGrade0FailRate => GetDouble("BadInternetGrade0FailRate", 0);

        public static double BadInternetGrade1FailRate => GetDouble("BadInternetGrade1FailRate", 0);

        public static double BadInternetGrade2FailRate => GetDouble("BadInternetGrade2FailRate", 0);

        public static double BadInternetGrade3FailRate => GetDouble("BadInternetGrade3FailRate", 0);

        public static double BadInternetGrade4FailRate => GetDouble("BadInternetGrade4FailRate", 0);

        public static double BadInternetGrade5FailRate => GetDouble("BadInternetGrade5FailRate", 0);

        public static double BadInternetGrade6FailRate => GetDouble("BadInternetGrade6FailRate", 0);

        #endregion

        #region File types

        private const string DefaultDocumentExtensions = "doc,docx,xls,xlsx,ppt,pptx,pdf,txt,rtf,odt,ods,odp,csv";
        private const string DefaultImageExtensions = "jpg,jpeg,png,gif,bmp,tif,tiff,raw";
        private const string DefaultMusicExtensions = "mp3,wma,wav,aac,flac,ogg,m4a";
        private const string DefaultVideoExtensions = "avi,mp4,mkv,mov,wmv,mpg,mpeg,m4v";
        private const string DefaultZipLevel0Extensions = "zip,rar,7z,gz,cab,jpg,jpeg,png,gif,mp3,mp4,avi,mkv,mov,wmv";

        public static string[] DocumentExtensions => GetList("DocumentExtensions", DefaultDocumentExtensions);

        public static string[] ImageExtensions => GetList("ImageExtensions", DefaultImageExtensions);

        public static string[] MusicExtensions => GetList("MusicExtensions", DefaultMusicExtensions);

        public static string[] VideoExtensions => GetList("VideoExtensions", DefaultVideoExtensions);

        /// <summary>
        /// Extensions stored in the zip container without compression.
        /// </summary>
        public static string[] ZipLevel0Extensions => GetList("ZipLevel0Extensions", DefaultZipLevel0Extensions);

        /// <summary>
        /// Extensions always read through the locked-file path.
        /// </summary>
        public static string[] AlwaysProcessAsLockedExtensions => GetList("AlwaysProcessAsLockedExtensions", "pst,ost");

        /// <summary>
        /// Whether files of the extension keep a block-hash cache; every extension unless
        /// NoCacheExtensions names it.
        /// </summary>
        public static bool CanCacheExtension(string extension) => !ListHasExtension("NoCacheExtensions", DefaultZipLevel0Extensions, extension);

        /// <summary>
        /// Whether files of the extension may be unzipped while downloading; those named in
        /// NoStreamRecoverExtensions go through a temporary file.
        /// </summary>
        public static bool CanStreamRecoverExtension(string extension) => !ListHasExtension("NoStreamRecoverExtensions", string.Empty, extension);

        #endregion

        #region Wizard colours

        public static Color TextColor_LocalBackupWizard_Header => GetColor("TextColor_LocalBackupWizard_Header", Color.Black);

        public static Color TextColor_LocalBackupWizard_LeftPanel => GetColor("TextColor_LocalBackupWizard_LeftPanel", Color.White);

        public static Color TextColor_LocalRestoreWizard_Header => GetColor("TextColor_LocalRestoreWizard_Header", Color.Black);

        public static Color TextColor_LocalRestoreWizard_LeftPanel => GetColor("TextColor_LocalRestoreWizard_LeftPanel", Color.White);

        public static Color TextColor_OnlineBackupWizard_Header => GetColor("TextColor_OnlineBackupWizard_Header", Color.Black);

        public static Color TextColor_OnlineBackupWizard_LeftPanel => GetColor("TextColor_OnlineBackupWizard_LeftPanel", Color.White);

        public static Color TextColor_OnlineRestoreWizard_Header => GetColor("TextColor_OnlineRestoreWizard_Header", Color.Black);

        public static Color TextColor_OnlineRestoreWizard_LeftPanel => GetColor("TextColor_OnlineRestoreWizard_LeftPanel", Color.White);

        public static Color TextColor_OnlineRestoreWizard_Container => GetColor("TextColor_OnlineRestoreWizard_Container", Color.Black);

        #endregion
    }
}
