/*
 * Owns the SDK's file log: Init resets operation statistics, points SdkLoggerFactory at the log
 * folder, installs SdkOperationSettings and opens SDK.log there, while Log runs Init lazily with
 * default values on its first use.
 */
using System;
using System.IO;
using Operations;
using Operations.Logger;
using Operations.Settings;

namespace VALSAFEN.SDK.Logging
{
    public static class SDKLogManager
    {
        private static Operations.Logger.ILog _log;
        public const String DefaultLogFileName = "SDK.log";

        public static String DefaultLogFolderPath
        {
            // Combines the user profile folder with OnlineBackupSDK and Logs, the same fallback
            // that SdkLoggerFactory uses.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "OnlineBackupSDK", "Logs"); }
        }

        public static Operations.Logger.ILog Log
        {
            get
            {
                if (_log != null)
                    return _log;
                else
                {
                    // The default level clears the Debug flag from All, so every level except
                    // Debug is written.
                    Init(DefaultLogFolderPath, LogLevel.All & ~LogLevel.Debug);
                    return _log;
                }
            }
        }

        public static void Init(String logFolder, LogLevel logLevel)
        {
            Operation.Statistics.Reset();
            SdkLoggerFactory.TestsLogFilePath = logFolder;
            // Installed after TestsLogFilePath is set, so loggers created through the new settings
            // write into the same folder.
            Operation.Settings = new SdkOperationSettings();
            _log = new Operations.Logger.FileLogger(logFolder, DefaultLogFileName, logLevel);
            _log.Info("\r\n=============================================\r\n    Applying logging settings.\r\n    LogFolder: {0}\r\n    LogLevel : {1}\r\n    OS       : {2}\r\n=============================================", logFolder, logLevel, Environment.OSVersion);
        }
    }
}
