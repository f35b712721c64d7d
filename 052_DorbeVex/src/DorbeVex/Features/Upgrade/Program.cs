using System;
using System.Linq;
using System.Reflection;
using DorbeVex.Features.Upgrade.CommandLine;
using DorbeVex.Features.Upgrade.UpgradeScripts;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;

namespace DorbeVex.Features.Upgrade
{
    /// <summary>
    /// Upgrade.exe: brings the databases and settings of an installed older version up to this
    /// one by running every upgrade script in version order.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The tool's log, Upgrade.log beside the exe; the scripts and their databases write to it.
        /// </summary>
        internal static ILog Log { get; } = new FileLogger(AppDomain.CurrentDomain.BaseDirectory, "Upgrade.log", LogLevel.Debug);

        /// <summary>
        /// Returns 0 when every script ran, 1 on a bad command line (after the usage text) and 2
        /// when a script failed; the scripts after a failed one do not run.
        /// </summary>
        internal static int Main(string[] args)
        {
            UpgradeCommandLine cmdLine;
            try
            {
                cmdLine = UpgradeCommandLine.Parse(args);
            }
            catch (CommandLineException ex)
            {
                Log.Error(ex.Message);
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(Res.Usage);
                return 1;
            }

            Log.Info("Upgrading from version {0} in {1}", cmdLine.Version, cmdLine.AppDir);
            try
            {
                foreach (UpgradeScript script in Scripts(cmdLine))
                {
                    script.Run();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Upgrade failed");
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
            Log.Info("Upgrade done");
            return 0;
        }

        /// <summary>
        /// Every upgrade script of this tool, ordered by the version it upgrades to (5.9 before 5.10).
        /// </summary>
        internal static UpgradeScript[] Scripts(UpgradeCommandLine cmdLine)
        {
            PropertyInfo version = typeof(UpgradeScript).GetProperty("Version", BindingFlags.Instance | BindingFlags.NonPublic);
            return typeof(UpgradeScript).Assembly.GetTypes()
                .Where(type => type.IsSubclassOf(typeof(UpgradeScript)) && !type.IsAbstract)
                .Select(type => (UpgradeScript)Activator.CreateInstance(type, cmdLine))
                .OrderBy(script => (Version)version.GetValue(script))
                .ToArray();
        }
    }
}
