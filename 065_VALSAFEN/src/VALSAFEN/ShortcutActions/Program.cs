/*
 * Reads an application path from the raw command line and passes it to a shortcut restorer,
 * logging each step to a debug file in the temp folder; returns 1 when no path follows the
 * executable, 0 after the restorer runs.
 */
using System;
using System.IO;
using System.Linq;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.ShortcutActions
{
    internal class Program
    {
        private static ILog _log;
        /// <summary>
        /// Created on first use and reused afterwards.
        /// </summary>
        internal static ILog Log => _log ?? (_log = new FileLogger(Path.GetTempPath(), "ShortcutActions._log", LogLevel.Debug));
        private static string _appPath;

        [STAThread]
        private static int Main()
        {
            // Registered first so exceptions from parsing or the restorer still reach the log.
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;

            Log.Debug(Environment.CommandLine);

            // Splitting on quotes: "C:\x\ShortcutActions.exe" "C:\App" yields the exe path, a
            // blank piece, then C:\App; trimming and filtering drop the blank, leaving the app
            // path at index 1.
            var args = Environment.CommandLine.Split(new[] {"\""}, StringSplitOptions.RemoveEmptyEntries).Select(candidateArg => candidateArg.Trim()).Where(trimmed => !string.IsNullOrEmpty(trimmed)).ToList();

            for (var i = 0; i < args.Count; i++)
            {
                Log.Debug("ARG{0}={1}", i, args[i]);
            }

            // Only the executable's own path was found.
            if (args.Count == 1)
            {
                Log.Error("AppPath is not pathed in arguments");

                return 1;
            }

            _appPath = args[1];

            Log.Info("AppPath = [{0}]", _appPath);

            if (string.IsNullOrEmpty(_appPath))
            {
                Log.Error("AppPath cannot be empty. Terminating uninstall process.");

                return 1;
            }

            var restorer = new ShortcutsRestorer(_appPath, Log);
            restorer.Run();

            return 0;
        }

        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // Only records the exception; the process still terminates.
            Log.Fatal((Exception)e.ExceptionObject, "Unhandled Exception");
        }
    }
}
