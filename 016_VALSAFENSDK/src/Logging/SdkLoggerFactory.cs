/*
 * Logger factory for the SDK whose static file name and folder, which SDKLogManager.Init sets,
 * decide where every created logger writes.
 */
using System;
using System.IO;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;

namespace VALSAFEN.SDK.Logging
{
    internal class SdkLoggerFactory : LoggerFactoryBase
    {
        private static string _testsLogFileName;
        private static string _testsLogFilePath;

        public static string TestsLogFileName
        {
            // A null or empty value falls back to SDK, which gives the file name SDK.log.
            get { return String.IsNullOrEmpty(_testsLogFileName) ? "SDK" : _testsLogFileName; }
            set { _testsLogFileName = value; }
        }

        public static string TestsLogFilePath
        {
            get { return String.IsNullOrEmpty(_testsLogFilePath) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "OnlineBackupSDK", "Logs") : _testsLogFilePath; }
            set { _testsLogFilePath = value; }
        }

        public override void Init()
        {
        }

        protected override Operations.Logger.ILog CreateLogger(String name)
        {
            return this.CreateFileLogger(name);
        }

        /// <summary>
        /// The name argument does not affect the target, because each logger opens
        /// TestsLogFileName.log in TestsLogFilePath at LogLevel.All, whatever level SDKLogManager
        /// chose.
        /// </summary>
        protected override Operations.Logger.ILog CreateFileLogger(String name)
        {
            return new Operations.Logger.FileLogger(TestsLogFilePath, TestsLogFileName + ".log", LogLevel.All);
        }
    }
}
