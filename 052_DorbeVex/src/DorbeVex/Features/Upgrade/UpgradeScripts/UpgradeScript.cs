/*
 * Defines one version-gated upgrade step: Run asks CanRun, then either logs a skip or calls the
 * subclass's RunImpl between two debug log lines. Subclasses reach the two JET databases and the
 * app config under cmdLine.AppDir through properties that build each object on first read and keep
 * it in a field for later reads. The common application data folder is the system-wide application
 * data root, then an optional company subfolder, then the product name read from the app config.
 */
using System;
using System.Data;
using System.IO;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Settings.Const;
using VALSAFEN.Client.Core.Settings.Xml;
using DorbeVex.Features.Upgrade.DB;
using File = Alphaleonis.Win32.Filesystem.File;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    abstract class UpgradeScript
    {
        private IDatabase _mdbConfig;
        private IDatabase _mdbProtect;
        private XmlFile _appConfig;
        protected readonly UpgradeCommandLine cmdLine;

        protected UpgradeScript(UpgradeCommandLine cmdLine)
        {
            Guard.AgainstNull(cmdLine, nameof(cmdLine));
            this.cmdLine = cmdLine;
        }

        protected abstract Version Version { get; }

        protected virtual bool CanRun()
        {
            // The script runs when the command line version is at or below this script's Version,
            // e.g. 8.1.0 or 8.1.4 against 8.1.4 runs, while 8.2.0 is skipped.
            bool result = cmdLine.Version <= Version;
            return result;
        }

        public virtual void Run()
        {
            if (!CanRun())
            {
                Program.Log.Info("Upgrade script version {0} is no longer needed and will be skipped", Version);
                return;
            }
            Program.Log.Debug("Upgrade script {0} running...", Version);
            RunImpl();
            Program.Log.Debug("Upgrade script {0} was successfully executed", Version);
        }

        protected abstract void RunImpl();

        /// <summary>
        /// Both database handles use Program.Log for logging and point at files named by Filenames
        /// inside cmdLine.AppDir.
        /// </summary>
        protected IDatabase MdbConfig => _mdbConfig ?? (_mdbConfig = new Database(new JETDatabaseAdapter(MdbConfigPath)) { Log = Program.Log });
        protected IDatabase MdbProtect => _mdbProtect ?? (_mdbProtect = new Database(new JETDatabaseAdapter(MdbProtectPath)) { Log = Program.Log });
        protected string MdbConfigPath => System.IO.Path.Combine(cmdLine.AppDir, Filenames.MdbDefault);
        protected string MdbProtectPath => System.IO.Path.Combine(cmdLine.AppDir, Filenames.MdbProtect);
        protected XmlFile AppConfig => _appConfig ?? (_appConfig = new AppConfigFile(System.IO.Path.Combine(cmdLine.AppDir, Filenames.AppConfig), Program.Log));
        protected string CommonApplicationDataFolderRoot
        {
            get
            {
                var common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // An empty or null company name leaves the root as the common folder itself
                // instead of adding a subfolder.
                var result = string.IsNullOrEmpty(BuildSettings.CompanyName) ? common : System.IO.Path.Combine(common, BuildSettings.CompanyName);
                return result;
            }
        }
        /// <summary>
        /// Reading this path loads the app config through CurrentProductName if it has not been
        /// loaded yet.
        /// </summary>
        protected string CommonApplicationDataFolder => System.IO.Path.Combine(CommonApplicationDataFolderRoot, CurrentProductName);

        protected string CurrentProductName
        {
            get
            {
                string value = AppConfig.GetValue<string>(ConfigConsts.ProductName);
                return value;
            }
        }

        /// <summary>
        /// Comes from the command line, whereas CurrentProductName comes from the app config of the
        /// installed application.
        /// </summary>
        protected virtual string PreviousProductName
        {
            get
            {
                string result = cmdLine.ProductName;
                return result;
            }
        }
    }
}
