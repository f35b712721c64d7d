/*
 * Exposes the application's configuration as static, typed properties over the VALSAFENConfig.Keys
 * store. The static constructor loads the file named by AppSettingsFile before any member is used,
 * and a failed load surfaces as CorruptedConfigurationException. Most properties read their key
 * again on every access through the private GetSettings helpers. Debug and LogLevelE are the ones
 * that keep state in fields. Path properties combine settings with
 * Services.VALSAFENApplicationPath, the user's Personal folder or the temp path, and
 * DefaultTempDir and PathToLogs also create directories as a side effect.
 */
using System;
using System.Text;
using System.Security.AccessControl;
using System.Text.RegularExpressions;

using DorbeVex.Common.Exceptions;
using DorbeVex.Common.Logging;
using Operations.Logger;
using VALSAFEN.SharedEverywhere;

namespace DorbeVex.Common
{
    public static class AppSettings
    {
        /// <summary>
        /// debugProcessed becomes true only through the Debug setter; until then debugValue just
        /// holds the latest value read from config.
        /// </summary>
        private static bool debugValue, debugProcessed;
        /// <summary>
        /// LogLevelE caches its parse result in these two fields. logLevelLoaded is set even when
        /// parsing fails, so a bad LogLevel string is not retried and logLevelE keeps the enum's
        /// default value.
        /// </summary>
        private static bool logLevelLoaded;
        private static LogLevel logLevelE;

        /// <summary>
        /// Runs once, before the first use of any AppSettings member. Because this is a static
        /// constructor, the CorruptedConfigurationException it throws reaches callers wrapped in
        /// TypeInitializationException, and every later access to the class fails the same way
        /// without retrying the load.
        /// </summary>
        static AppSettings()
        {
            try
            {
                // A Load that returns false is treated like a Load that throws: the exception
                // raised here lands in the catch below and is wrapped the same way.
                if( !VALSAFENConfig.Keys.Load( AppSettingsFile ))
                {
                    throw new Exception("Config is not found: " + AppSettingsFile );
                }
            }
            catch( Exception ex )
            {
                throw new CorruptedConfigurationException("AppSettings.ctor", ex );
            }
        }

        public enum BooleanSettingsType
        {
            Required, DefaultValueFalse, DefaultValueTrue
        }

        public static string AppSettingsFile 
        {
            get
            {
                // The file name is fixed and resolved against Services.VALSAFENApplicationPath, not the
                // working directory.
                return System.IO.Path.Combine(Services.VALSAFENApplicationPath, "ValleLin.exe.config");
            }
        }

        public enum StringSettingsType
        {
            Required, DefaultValueNull, DefaultValueEmpty
        }

        /// <summary>
        /// Most string properties come through this overload and return whatever the
        /// VALSAFENConfig.Keys indexer gives for the key.
        /// </summary>
        public static string GetSettings(string nameSection, StringSettingsType settingsType)
        {
            return VALSAFENConfig.Keys[nameSection];
        }

        public static string GetSettings(string nameSection)
        {
            return GetSettings(nameSection, StringSettingsType.DefaultValueNull);
        }

        /// <summary>
        /// The typed helpers leave parsing, and the result for a missing or unparsable key, to
        /// VALSAFENConfig.Keys; nothing is cached here.
        /// </summary>
        private static int GetSettingsInt(string nameSection)
        {
            return VALSAFENConfig.Keys.GetInt(nameSection);
        }

        private static decimal GetSettingsDecimal(string nameSection)
        {
            return VALSAFENConfig.Keys.GetDecimal(nameSection);
        }

        private static bool GetSettingsBoolean(string nameSection, BooleanSettingsType settingsType)
        {
            return VALSAFENConfig.Keys.GetBool(nameSection);
        }

        private static bool GetSettingsBoolean(string nameSection)
        {
            return GetSettingsBoolean(nameSection, BooleanSettingsType.DefaultValueFalse);
        }

        /// <summary>
        /// Turns a folder setting into a path under the user's Personal folder
        /// (Environment.SpecialFolder.Personal).
        /// </summary>
        private static string BuildFolderPath(string folder)
        {
            string strSlash = System.IO.Path.DirectorySeparatorChar.ToString();

            // Appending the separator here makes the result end with one in every case: "Backups"
            // gives "<Personal>\Backups\", and an empty or null value gives "<Personal>\".
            if (!string.IsNullOrEmpty(folder) && !folder.EndsWith(strSlash))
            {
                folder = folder + strSlash;
            }

            // Plain concatenation rather than Path.Combine, so even a rooted folder value is
            // appended under the Personal folder instead of replacing it.
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal) +
                strSlash + folder;
        }

        /// <summary>
        /// Get Default directory for Local Backup
        /// </summary>
        public static string DefaultLocalBackupFolder
        {
            get
            {
                // Reads the key directly from VALSAFENConfig.Keys; the result always lies under
                // the Personal folder and ends with a separator.
                return BuildFolderPath( VALSAFENConfig.Keys["DefaultLocalBackupFolder"]);
            }
        }

        /// <summary>
        /// Get Default directory for Recovery
        /// </summary>
        public static string DefaultRecoveryFolder
        {
            get
            {
                // Same layout as DefaultLocalBackupFolder: under the Personal folder, ending with
                // a separator.
                return BuildFolderPath(VALSAFENConfig.Keys["DefaultRecoveryFolder"] );
            }
        }

        /// <summary>
        /// Get Default temporary directory
        /// </summary>
        public static string DefaultTempDir
        {
            get
            {
                // Normally the user's temp folder; the fallback below runs only if GetTempPath
                // returns an empty string.
                string commonPath = System.IO.Path.GetTempPath();

                if( String.IsNullOrEmpty( commonPath ) )
                {
                    // Services.GetCommonPath receives the empty commonPath, and the folder name is
                    // ApplicationName followed by " Temp".
                    commonPath = System.IO.Path.Combine(
                        Services.GetCommonPath(commonPath),
                        ApplicationName + " Temp" );
                }

                // Creation and the access rule happen only when the folder is missing; an existing
                // folder is returned with its permissions untouched.
                if( !System.IO.Directory.Exists(commonPath))
                {
                    System.IO.Directory.CreateDirectory(commonPath);
                    System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(commonPath);
                    // The rule is added to the security descriptor read back from the new
                    // directory, and it only takes effect on disk once SetAccessControl writes it
                    // back.
                    DirectorySecurity dSecurity = di.GetAccessControl();
                    dSecurity.AddAccessRule(new FileSystemAccessRule("Everyone", FileSystemRights.ReadAndExecute, InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                    di.SetAccessControl(dSecurity);
                }

                // A path from GetTempPath ends with a separator, while the Path.Combine fallback
                // does not.
                return commonPath;
            }
        }

        /// <summary>
        /// Get Default image path
        /// </summary>
        public static string DefaultImagePath
        {
            get
            {
                string strRetVal = AppSettings.GetSettings("ImagesPath");
                // Path.Combine returns an absolute ImagesPath unchanged and throws if the setting
                // is null. For example, "Images" gives "<VALSAFENApplicationPath>\Images".
                strRetVal = System.IO.Path.Combine(DorbeVex.Common.Services.VALSAFENApplicationPath, strRetVal);
                return strRetVal;
            }
        }

        /// <summary>
        /// Get Image path
        /// </summary>
        public static string ImagePath
        {
            // Unlike DefaultImagePath, this returns the raw ImagesPath setting without combining
            // it with the application path.
            get
            {
                return AppSettings.GetSettings("ImagesPath");
            }
        }

        /// <summary>
        /// Icon and picture settings in this group are returned exactly as stored. The image
        /// properties further down are combined with DefaultImagePath instead.
        /// </summary>
        public static string StandardIcon
        {
            get
            {
                return AppSettings.GetSettings("StandardIcon");
            }
        }

        public static string AutoUpdaterIcon
        {
            get
            {
                return AppSettings.GetSettings("AutoUpdaterIcon");
            }
        }

        public static string SplashScreen
        {
            get
            {
                return AppSettings.GetSettings("SplashScreen");
            }
        }

        public static string WaitAjaxSmall
        {
            get
            {
                return AppSettings.GetSettings("WaitAjaxSmall");
            }
        }

        public static string LiveProtectIcon
        {
            get
            {
                return AppSettings.GetSettings("LiveProtectIcon");
            }
        }

        public static string LocalBackupIcon
        {
            get
            {
                return AppSettings.GetSettings("LocalBackupIcon");
            }
        }

        public static string TrayIconBlue
        {
            get
            {
                return AppSettings.GetSettings("TrayIconBlue");
            }
        }
        public static string TrayIconNoBold
        {
            get
            {
                return AppSettings.GetSettings("TrayIconNoBold");
            }
        }
        public static string TrayIconGrey
        {
            get
            {
                return AppSettings.GetSettings("TrayIconGrey");
            }
        }

        public static string PMUDialogueIcon
        {
            get
            {
                return AppSettings.GetSettings("PMUDialogueIcon");
            }
        }

        public static bool EnableLiveProtect
        {
            get
            {
                return AppSettings.GetSettingsBoolean("EnableLiveProtect");
            }
        }

        public static bool EnableAutoUpdate
        {
            get
            {
                return AppSettings.GetSettingsBoolean("EnableAutoUpdate");
            }
        }

        public static bool EnablePMU
        {
            get
            {
                return AppSettings.GetSettingsBoolean("EnablePMU");
            }
        }

        public static string ApplicationName
        {
            get
            {
                return GetSettings("ApplicationName");
            }
        }

        public static string CustomerTypeCode
        {
            get
            {
                return GetSettings("CustomerTypeCode", StringSettingsType.Required);
            }
        }

        public static string ApplicationCaption
        {
            get
            {
                return GetSettings("ApplicationCaption");
            }
        }

        public static string CopyrightCaption
        {
            get
            {
                return GetSettings("Copyright");
            }
        }

        /// <summary>
        /// Until the setter is used, every get reads the Debug key again. After a set, the assigned
        /// value is returned for the rest of the process and config changes are no longer seen.
        /// </summary>
        public static bool Debug
        {
            set
            {
                debugValue = value;
                debugProcessed = true;
            }

            get
            {
                if (!debugProcessed)
                {
                    debugValue = GetSettingsBoolean("Debug");
                }

                return debugValue;
            }
        }

        public static bool EnableSound
        {
            get
            {
                return AppSettings.GetSettingsBoolean("EnableSound");
            }
        }

        /// <summary>
        /// Returns the Language setting as stored; nothing here checks it against known culture
        /// names.
        /// </summary>
        public static string Culture
        {
            get
            {
                return GetSettings("Language");
            }
        }

        /// <summary>
        /// Reads the same Language key as Culture, so both properties return the same value.
        /// </summary>
        public static string SpecificCulture
        {
            get
            {
                return GetSettings("Language");
            }
        }


        /// <summary>
        /// Constant true; no configuration key affects it.
        /// </summary>
        public static bool CreateAccountWithCustomerType
        {
            get
            {
                return true;
            }
        }

        public static bool ShowLanguageMenu
        {
            get
            {
                return AppSettings.GetSettingsBoolean("ShowLanguageMenu");
            }
        }

        public static bool ShowWizardMenu
        {
            get
            {
                return AppSettings.GetSettingsBoolean("ShowWizardMenu");
            }
        }

        public static bool ShowLocalBackup
        {
            get
            {
                return AppSettings.GetSettingsBoolean("ShowLocalBackup");
            }
        }

        public static bool EnableTrialAccountCreation
        {
            get
            {
                return AppSettings.GetSettingsBoolean("EnableTrialAccountCreation");
            }
        }

        public static bool ShowAccountExpiryDate
        {
            get
            {
                return AppSettings.GetSettingsBoolean("ShowAccountExpiryDate");
            }
        }

        /// <summary>
        /// Calls VALSAFENConfig.Keys.GetBool directly, which is the same call GetSettingsBoolean
        /// makes.
        /// </summary>
        public static bool SendTestEmailEnabled
        {
            get
            {
                return VALSAFENConfig.Keys.GetBool("SendTestEmailEnabled");
            }
        }

        public static bool EncryptPassword
        {
            get
            {
                return GetSettingsBoolean("EncryptPassword");
            }
        }

        /// <summary>
        /// Raw string form of the setting; LogLevelE parses it.
        /// </summary>
        public static string LogLevel
        {
            get
            {
                return GetSettings("LogLevel");
            }
        }
        /// <summary>
        /// Parses the setting once per process and ignores case, so a value written in lower case
        /// still matches a LogLevel member spelled with capitals.
        /// </summary>
        public static LogLevel LogLevelE
        {
            get
            {
                if( !logLevelLoaded)
                {
                    try
                    {
                        // typeof(LogLevel) names the enum type, while the third argument is the
                        // string property of the same name declared above.
                        logLevelE = (LogLevel)Enum.Parse(
                            typeof(LogLevel),
                            LogLevel, true );
                    
                     }
                    catch{}

                    // Set after the empty catch as well, so any parse failure, a missing setting
                    // included, is cached as the default(LogLevel) already held in logLevelE.
                    logLevelLoaded = true;
                }

                return logLevelE;
            }
        }

        /// <summary>
        /// Integer settings come back from GetSettingsInt with no range check here, so a zero or
        /// negative value is passed on as read.
        /// </summary>
        public static int MaxLogSizeInBytes
        {
            get
            {
                return AppSettings.GetSettingsInt("MaxLogSizeInBytes");
            }
        }

        public static int LogFilesCount
        {
            get
            {
                return AppSettings.GetSettingsInt("LogFilesCount");
            }
        }

        /// <summary>
        /// URL settings are returned as stored strings; nothing in this class checks their format.
        /// </summary>
        public static string UrlOnlineHelp
        {
            get
            {
                return GetSettings("UrlOnlineHelp");
            }
        }

        public static string UrlMyAccountPage
        {
            get
            {
                return GetSettings("UrlMyAccountPage");
            }
        }

        public static string UrlForgetPasswordPage
        {
            get
            {
                return GetSettings("UrlForgetPasswordPage");
            }
        }

        public static string UrlWSBCreateAccount
        {
            get
            {
                return GetSettings("UrlWSBCreateAccount");
            }
        }

        public static string UrlBetaFeedback
        {
            get
            {
                // The property and key names differ: this reads BetaFeedbackURL.
                return GetSettings("BetaFeedbackURL");
            }
        }

        public static string UrlOnlineSupport
        {
            get
            {
                return GetSettings("UrlOnlineSupport");
            }
        }

        public static string UrlWSDataProcessing
        {
            get
            {
                return GetSettings("UrlWSDataProcessing");
            }
        }

        public static string UrlWSRecoverVB
        {
            get
            {
                return GetSettings("UrlWSRecoverVB");
            }
        }

        public static string UrlWSRecoverService
        {
            get
            {
                // Reads the key UrlWSRecoverServer, whose name differs from the property's.
                return GetSettings("UrlWSRecoverServer");
            }
        }

        public static string UrlWSConfig
        {
            get
            {
                return GetSettings("UrlWSConfig");
            }
        }

        public static string UrlWSUtilities
        {
            get
            {
                return GetSettings("UrlWSUtilities");
            }
        }

        public static string UrlWSAuthentication
        {
            get
            {
                return GetSettings("UrlWSAuthentication");
            }
        }

        public static string UrlWSClientService
        {
            get
            {
                return GetSettings("UrlWSClientService");
            }
        }

        public static string UrlWSUserService
        {
            get
            {
                return GetSettings("UrlWSUserService");
            }
        }

        public static string UrlUpgrade
        {
            get
            {
                return GetSettings("UrlUpgrade");
            }
        }

        public static string UrlPMUOrder
        {
            get
            {
                return GetSettings("UrlPMUOrder");
            }
        }

        public static string UrlMyAccountProfile
        {
            get
            {
                return GetSettings("UrlMyAccountProfile");
            }
        }

        public static string UrlPartnerCreateAccount
        {
            get
            {
                return GetSettings("UrlPartnerCreateAccount");
            }
        }

        public static string UrlClientBackupService
        {
            get
            {
                return GetSettings("UrlClientBackupService");
            }
        }

        /// <summary>
        /// hh is the 12-hour clock and tt the AM/PM designator, so 14:05 formats as "02:05 PM"
        /// under en-US.
        /// </summary>
        public static string TimeFormat
        {
            get
            {
                return "hh:mm tt";
            }
        }
        /// <summary>
        /// In .NET custom formats "/" stands for the formatting culture's date separator, so the
        /// separator in the output depends on that culture. The month comes before the day.
        /// </summary>
        public static string ShortDateFormat
        {
            get
            {
                return "MM/dd/yyyy";
            }
        }
        /// <summary>
        /// Full weekday name, two-digit day, full month name and four-digit year, in that order.
        /// </summary>
        public static string LongDateFormat
        {
            get
            {
                return "dddd dd MMMM yyyy";
            }
        }

        public static string DocumentsFilterCode
        {
            get { return GetSettings("DocumentsFilterCode"); }
        }

        public static string ImagesFilterCode
        {
            get { return GetSettings("ImagesFilterCode"); }
        }

        public static string MusicFilterCode
        {
            get { return GetSettings("MusicFilterCode"); }
        }

        public static string VideoFilterCode
        {
            get { return GetSettings("VideoFilterCode"); }
        }

        /// <summary>
        /// Each category reads a pair of size and unit keys; GetFileSizeLimits describes their
        /// format.
        /// </summary>
        public static FileSize[] DocumentsSizeLimits
        {
            get { return GetFileSizeLimits("DocumentsFilterSizeLimits", "DocumentsFilterUnitLimits"); }
        }

        public static FileSize[] ImagesSizeLimits
        {
            get { return GetFileSizeLimits("ImagesFilterSizeLimits", "ImagesFilterUnitLimits"); }
        }

        public static FileSize[] MusicSizeLimits
        {
            get { return GetFileSizeLimits("MusicFilterSizeLimits", "MusicFilterUnitLimits"); }
        }

        public static FileSize[] VideoSizeLimits
        {
            get { return GetFileSizeLimits("VideoFilterSizeLimits", "VideoFilterUnitLimits"); }
        }

        /// <summary>
        /// Builds two FileSize values from two parallel comma-separated settings: the sizes key
        /// holds two unsigned integers and the units key holds two SizeUnit member names, paired by
        /// position. For example, sizes "10,500" with units "X,Y" gives { 10 X, 500 Y }. Only the
        /// first two entries of each list are used. Fewer than two makes the array index throw
        /// IndexOutOfRangeException.
        /// </summary>
        private static FileSize[] GetFileSizeLimits(string sizeSection, string unitSection)
        {
            //Size
            string[] sizeValues = GetSettings(sizeSection).Split(',');
            // Convert.ToUInt64 accepts surrounding whitespace, so "10, 500" still parses. A
            // negative entry throws OverflowException and a non-numeric one throws
            // FormatException.
            ulong[] size = new ulong[2] { System.Convert.ToUInt64(sizeValues[0]), System.Convert.ToUInt64(sizeValues[1]) };

            //Unit
            string[] unitValues = GetSettings(unitSection).Split(',');
            // This Enum.Parse call is case-sensitive, so unit names must match the SizeUnit
            // members exactly.
            SizeUnit[] unit = new SizeUnit[2] { (SizeUnit)Enum.Parse(typeof(SizeUnit), unitValues[0]), (SizeUnit)Enum.Parse(typeof(SizeUnit), unitValues[1]) };

            return new FileSize[2] { new FileSize(size[0], unit[0]), new FileSize(size[1], unit[1]) };

        }

        public static string MaxSizeRecommendationLabel
        {
            get
            {
                return GetSettings("MaxSizeRecommendationLabel");
            }
        }

        /// <summary>
        /// Extension lists pass through Split, so a missing or empty key yields an empty array
        /// rather than null.
        /// </summary>
        public static string[] DocumentExtensions
        {
            get { return Split(GetSettings("DocumentExtensions")); }
        }

        public static string[] ImageExtensions
        {
            get { return Split(GetSettings("ImageExtensions")); }
        }

        public static string[] MusicExtensions
        {
            get { return Split(GetSettings("MusicExtensions")); }
        }

        public static string[] VideoExtensions
        {
            get { return Split(GetSettings("VideoExtensions")); }
        }

        /// <summary>
        /// Splits on commas and spaces and drops empty pieces, so ".doc, .txt,,.pdf" gives [".doc",
        /// ".txt", ".pdf"]. A single entry therefore cannot contain a space.
        /// </summary>
        private static string[] Split(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                return value.Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            }

            return new string[0];
        }


        /// <summary>
        /// Unlike DefaultImagePath, a non-empty relative setting is returned as is and is not
        /// combined with the application path.
        /// </summary>
        public static string PackagesPath
        {
            get
            {
                string path = GetSettings("PackagesPath");

                // A missing or empty setting falls back to a "packages" folder under
                // Services.VALSAFENApplicationPath.
                if (string.IsNullOrEmpty(path))
                {
                    path = System.IO.Path.Combine(Services.VALSAFENApplicationPath, @"packages");
                }

                return path;
            }
        }

        public static string CachePath
        {
            get
            {
                string path = GetSettings("CachePath");

                // For example, an empty setting gives "<VALSAFENApplicationPath>\<ApplicationName>
                // Cache".
                if (string.IsNullOrEmpty(path))
                {
                    path = System.IO.Path.Combine(Services.VALSAFENApplicationPath, ApplicationName + " Cache");
                }

                return path;
            }
        }

        /// <summary>
        /// Tries three candidate log folders in turn and returns the first one that
        /// Services.CreatePathIfNotExist accepts: the setting with placeholders expanded, then the
        /// raw setting, then a "Logs" folder from Services.GetCommonPath. The IOExceptions thrown
        /// inside the first two tries are swallowed by their empty catch blocks, so they only move
        /// control on to the next candidate. Only a failure in the last stage reaches the caller.
        /// </summary>
        public static string PathToLogs
        {
            get
            {
                string strRetVal = GetSettings("PathToLogs");

                try
                {
                    string path = string.Empty;
                    StringBuilder sb = new StringBuilder();
                    // Services.ExpandEnvironmentStrings writes into sb with 255 passed as its
                    // size, and the expanded text is read back from sb.
                    Services.ExpandEnvironmentStrings(strRetVal, sb, 255);
                    path = sb.ToString();

                    //path can include %CommonDir%   %ShortApplicationName%
                    string envValue = new Regex(@"\%\w+\%").Match(path).Value;
                    // The first %word% token left after expansion is replaced by the setting whose
                    // key is that word. For example, "%CommonDir%\Logs" with CommonDir set to
                    // "D:\Data" gives "D:\Data\Logs". Any later tokens stay as they are. With no
                    // token, envValue is empty and string.Replace throws ArgumentException, so a
                    // plain path always falls through to the second stage.
                    path = path.Replace(envValue, GetSettings(new Regex(@"\w+").Match(envValue).Value));

                    //create path
                    if (!Services.CreatePathIfNotExist(path))
                    {
                        throw new System.IO.IOException(String.Format("Cannot create output directory for logs with path [{0}]", path));
                    }

                    return path;
                }
                catch
                {
                }

                try
                {
                    // Second stage: the unexpanded setting is used as it is, provided it is not
                    // empty.
                    if (!string.IsNullOrEmpty(strRetVal))
                    {
                        if (!Services.CreatePathIfNotExist(strRetVal))
                        {
                            throw new System.IO.IOException(String.Format("Cannot create output directory for logs with path [{0}]", strRetVal));
                        }

                        return strRetVal;
                    }
                }
                catch
                {

                }

                try
                {
                    // Last stage: GetCommonPath receives the raw setting, which may be empty or
                    // null, and "Logs" is appended to its result.
                    strRetVal = System.IO.Path.Combine(
                        Services.GetCommonPath(strRetVal),
                        "Logs");

                    if (!Services.CreatePathIfNotExist(strRetVal))
                    {
                        throw new System.IO.IOException(String.Format("Cannot create output directory for logs with path [{0}]", strRetVal));
                    }

                    return strRetVal;
                }
                catch
                {
                    // Any failure in this stage, including a false from CreatePathIfNotExist, is
                    // replaced by CorruptedConfigurationException and the original exception is
                    // dropped.
                    throw new CorruptedConfigurationException("Path for logs not found");
                }
            }
        }

        public static bool TetherMode
        {
            get
            {
                // The key carries a "b" prefix that the property name does not.
                return GetSettingsBoolean("bTetherMode");
            }
        }

        public static string VendorIDProductID
        {
            get
            {
                return GetSettings("VendorIDProductID");
            }
        }

        public static bool UseFreeCap
        {
            get
            {
                return GetSettingsBoolean("UseFreeCap");
            }
        }

        public static bool UseSoapAndXfileSettings
        {
            get
            {
                return GetSettingsBoolean("UseSoapAndXfileSettings");
            }
        }

        public static string SchedProgressPicture
        {
            get
            {
                return GetSettings("SchedProgressPicture");
            }
        }

        public static string MessageScreenPicture
        {
            get
            {
                return GetSettings("MessageScreenPicture");
            }
        }

        public static bool TORNEVOUseDotNetCopySystem
        {
            get
            {
                return GetSettingsBoolean("TORNEVOUseDotNetCopySystem");
            }
        }

        public static string ReportsEmailDomain
        {
            get
            {
                return GetSettings("ReportsEmailDomain");
            }
        }

        public static bool LocalisationDebuggingOn
        {
            get
            {
                // The key carries a "gb" prefix that the property name does not.
                return GetSettingsBoolean("gbLocalisationDebuggingOn");
            }
        }

        public static bool TORNEVOLocalizedMode
        {
            get
            {
                return GetSettingsBoolean("TORNEVOLocalizedMode");
            }
        }

        public static double TORNEVOPmuSizeOfFileToIgnoreInKB
        {
            get
            {
                return decimal.ToDouble(GetSettingsDecimal("TORNEVO_PmuSizeOfFileToIgnoreInKB"));
            }
        }

        public static double TORNEVOTransferPortionSize
        {
            get
            {
                return decimal.ToDouble(GetSettingsDecimal("TORNEVO_transfer_portionSize"));
            }
        }

        public static bool SOSUAGUIDisablePauseButton
        {
            get
            {
                // Reads TORNEVO_GUI_disablePauseButton; the property's prefix differs from the
                // key's.
                return GetSettingsBoolean("TORNEVO_GUI_disablePauseButton");
            }
        }

        public static string TORNEVOEmailAddressForVerboseLogs
        {
            get
            {
                return GetSettings("TORNEVO_email_address_for_verbose_logs");
            }
        }

        public static bool TORNEVODebug2On
        {
            get
            {
                return GetSettingsBoolean("TORNEVO_Debug2_On");
            }
        }

        public static double TORNEVOTransferMaxPortionSize
        {
            get
            {
                return decimal.ToDouble(GetSettingsDecimal("TORNEVO_transfer_max_portionSize"));
            }
        }

        public static string UrlWSProtect
        {
            get
            {
                return GetSettings("UrlWSProtect");
            }
        }

        public static bool TORNEVOUseConfigUrl
        {
            get
            {
                return GetSettingsBoolean("TORNEVO_use_config_url");
            }
        }

        public static double TORNEVOLargeFileThresholdInKB
        {
            get
            {
                return decimal.ToDouble(GetSettingsDecimal("TORNEVO_large_file_ThresholdInKB"));
            }
        }

        public static double TORNEVOIntelliCacheThresholdInKB
        {
            get
            {
                return decimal.ToDouble(GetSettingsDecimal("TORNEVO_IntelliCacheThresholdInKB"));
            }
        }

        public static string WizardsIntroduction
        {
            get
            {
                return GetSettings("WizardsHome_Introduction");
            }
        }

        public static string WizardsBackupSetup
        {
            get
            {
                return GetSettings("WizardsHome_BackupSetup");
            }
        }

        public static string WizardsBackupManage
        {
            get
            {
                return GetSettings("WizardsHome_BackupManage");
            }
        }

        public static string WizardsRecoverDescription
        {
            get
            {
                return GetSettings("WizardsHome_RecoverDescription");
            }
        }

        public static string WizardsLocalBackupSetup
        {
            get
            {
                return GetSettings("WizardsHome_LocalBackupSetup");
            }
        }

        public static string WizardsLocalRecoverDescription
        {
            get
            {
                return GetSettings("WizardsHome_LocalRecoverDescription");
            }
        }

        public static bool CtxMenuEnable
        {
            get
            {
                return GetSettingsBoolean("CtxMenu_Enable");
            }
        }

        public static string CtxMenuProtectMenuBitmap
        {
            get
            {
                // Relative names resolve under DefaultImagePath, which already sits under the
                // application path. An absolute setting replaces the whole path in Path.Combine.
                return System.IO.Path.Combine(DefaultImagePath,GetSettings("CtxMenu_ProtectMenuBitmap"));
            }
        }

        public static string CtxMenuProtectMenuName
        {
            get
            {
                string strTempName = GetSettings("CtxMenu_ProtectMenuName");
                // The \D+ part is greedy and also matches "%", so the match runs from the first
                // "%" to the last one reachable without passing a digit. "Protect with %Caption%"
                // becomes "Protect with " followed by ApplicationCaption, and "%A% or %B%" is
                // replaced as one whole.
                Regex regExp = new Regex(@"\%\D+\%");
                Match match = regExp.Match(strTempName);

                // Text without a placeholder is returned unchanged.
                if (match.Success)
                {
                    // string.Replace replaces every occurrence of the matched text, not only the
                    // position where it was matched.
                    strTempName = strTempName.Replace(match.Value, ApplicationCaption);
                }

                return strTempName;
            }
        }

        public static string LocalBackupBackgroundImage
        {
            get
            {
                return System.IO.Path.Combine(DefaultImagePath, GetSettings("LocalBackup_BackgroundImage"));
            }
        }

        public static string LocalBackupMainIcon
        {
            get
            {
                return System.IO.Path.Combine(DefaultImagePath, GetSettings("LocalBackup_MainIcon"));
            }
        }

        public static string LocalBackupNormalTrayIcon
        {
            get
            {
                return System.IO.Path.Combine(DefaultImagePath, GetSettings("LocalBackup_NormalTrayIcon"));
            }
        }

        public static string LocalBackupGrayedTrayIcon
        {
            get
            {
                return System.IO.Path.Combine(DefaultImagePath, GetSettings("LocalBackup_GrayedTrayIcon"));
            }
        }

        public static string LocalBackupFailIcon
        {
            get
            {
                return System.IO.Path.Combine(DefaultImagePath, GetSettings("LocalBackup_FailIcon"));
            }
        }

        public static bool ShlOverlaysProtectedOverlayIconEnabled
        {
            get
            {
                return GetSettingsBoolean("ShlOverlays_ProtectedOverlayIconEnabled");
            }
        }

        public static string ShlOverlaysProtectedOverlayIcon
        {
            get
            {
                return System.IO.Path.Combine(DefaultImagePath, GetSettings("ShlOverlays_ProtectedOverlayIcon"));
            }
        }

        public static int ShlOverlaysProtectedOverlayIconIndex
        {
            get
            {
                return GetSettingsInt("ShlOverlays_ProtectedOverlayIconIndex");
            }
        }

        public static bool ShlOverlaysBackedupOverlayIconEnabled
        {
            get
            {
                return GetSettingsBoolean("ShlOverlays_BackedupOverlayIconEnabled");
            }
        }

        public static string ShlOverlaysBackedupOverlayIcon
        {
            get
            {
                return System.IO.Path.Combine(DefaultImagePath, GetSettings("ShlOverlays_BackedupOverlayIcon"));
            }
        }

        public static int ShlOverlaysBackedupOverlayIconIndex
        {
            get
            {
                return GetSettingsInt("ShlOverlays_BackedupOverlayIconIndex");
            }
        }

        public static bool ShlOverlaysLiveProtectedOverlayIconEnabled
        {
            get
            {
                return GetSettingsBoolean("ShlOverlays_LiveProtectedOverlayIconEnabled");
            }
        }

        public static string ShlOverlaysLiveProtectedOverlayIcon
        {
            get
            {
                return System.IO.Path.Combine(DefaultImagePath, GetSettings("ShlOverlays_LiveProtectedOverlayIcon"));
            }
        }

        public static int ShlOverlaysLiveProtectedOverlayIconIndex
        {
            get
            {
                return GetSettingsInt("ShlOverlays_LiveProtectedOverlayIconIndex");
            }
        }

        public static bool ShlOverlaysSharedOverlayIconEnabled
        {
            get
            {
                return GetSettingsBoolean("ShlOverlays_SharedOverlayIconEnabled");
            }
        }

        public static string ShlOverlaysSharedOverlayIcon
        {
            get
            {
                return System.IO.Path.Combine(DefaultImagePath, GetSettings("ShlOverlays_SharedOverlayIcon"));
            }
        }

        public static int ShlOverlaysSharedOverlayIconIndex
        {
            get
            {
                return GetSettingsInt("ShlOverlays_SharedOverlayIconIndex");
            }

        }

        /// <summary>
        /// Loader images resolve under DefaultImagePath, like the other image settings in this
        /// group.
        /// </summary>
        public static string LoaderMainIcon
        {
            get
            {
                return System.IO.Path.Combine(DefaultImagePath, GetSettings("Loader_MainIcon"));
            }
        }

        public static string LoaderBackground
        {
            get
            {
                return System.IO.Path.Combine(DefaultImagePath, GetSettings("Loader_Background"));
            }
        }

        public static System.Drawing.Color LoaderTextColor
        {
            get
            {
                // Color.FromName expects a known color name such as "Red". An unknown name gives a
                // color whose ARGB components are all zero instead of throwing.
                return System.Drawing.Color.FromName(GetSettings("Loader_TextColor"));
            }
        }

        public static string LoaderAllRightsReservedText
        {
            get
            {
                return GetSettings("Loader_AllRightsReservedText");
            }
        }

        public static string LoaderCopyrightText
        {
            get
            {
                string strTempName = GetSettings("Loader_CopyrightText");
                Regex regExp = new Regex(@"\%\D+\%");
                // The setting must contain a %...% placeholder: with no match, Value is empty and
                // string.Replace throws ArgumentException, because here there is no Success check
                // as in CtxMenuProtectMenuName.
                strTempName = strTempName.Replace(regExp.Match(strTempName).Value, ApplicationCaption);

                return strTempName;
            }
        }

        public static bool LoaderDisplayVersion
        {
            get
            {
                return GetSettingsBoolean("Loader_DisplayVersion");
            }
        }

        public static string LoaderCheckNetFramework
        {
            get
            {
                return GetSettings("Loader_CheckNetFramework");
            }
        }

        public static string LoaderCheckNetFrameworkErrorMessage
        {
            get
            {
                return GetSettings("Loader_CheckNetFrameworkErrorMessage");
            }
        }

        public static string LoaderLinkTables
        {
            get
            {
                return GetSettings("Loader_LinkTables");
            }
        }

        public static string LoaderLinkTablesErrorMessage
        {
            get
            {
                return GetSettings("Loader_LinkTablesErrorMessage");
            }
        }

        public static string LoaderCompactDatabases
        {
            get
            {
                return GetSettings("Loader_CompactDatabases");
            }
        }

        public static string LoaderLaunchFile
        {
            get
            {
                // Resolved relative to Services.VALSAFENApplicationPath unless the setting is an
                // absolute path.
                return System.IO.Path.Combine(DorbeVex.Common.Services.VALSAFENApplicationPath
                    ,GetSettings("Loader_LaunchFile"));
            }
        }

        public static string LoaderInvalidValsafenFileErrorMessage
        {
            get
            {
                return GetSettings("Loader_InvalidValsafenFileErrorMessage");
            }
        }

        public static string VALSAFENCloseMessage
        {
            get
            {
                return GetSettings("VALSAFENCloseMessage");
            }
        }

        public static string UpgradeAccountMessageBoxBackgroundImagePath
        {
            get
            {
                return System.IO.Path.Combine(DefaultImagePath, GetSettings("UpgradeAccountMessageBoxBackgroundImagePath"));
            }
        }
    }
}
