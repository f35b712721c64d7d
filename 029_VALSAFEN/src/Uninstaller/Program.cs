/*
 * Entry point of the uninstaller. It parses the quoted pieces of the raw command line, then either
 * hands entry 2 to msiexec or runs an Uninstall over the app path in entry 1. After the cleanup it
 * checks whether any folder was queued for deletion at reboot or the service is marked for
 * deletion. If so, it offers a restart unless the last entry asks to hide that prompt. Every step
 * logs through the lazily created file logger in Log, and Main returns 1 on bad arguments or an
 * exception, otherwise 0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Operations.Logger;
using VALSAFEN.Client.Core.Settings.Xml;

namespace Uninstaller
{
    internal static class Program
    {
        /// <summary>
        /// The log file goes to the temp folder, which DeleteFolder in Uninstall never removes, so
        /// logging can continue through the whole cleanup.
        /// </summary>
        private static readonly string AppDataDir = Path.GetTempPath();
        
        private static ILog _log;

        [STAThread]
        private static int Main()
        {
            // These handlers cover exceptions that escape the try block below or arise on other
            // threads; each logs the exception as fatal and exits.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.ThreadException += Application_ThreadException;

            try
            {
                Log.Debug("\r\n--------------------\r\n{0}\r\n--------------------", Assembly.GetCallingAssembly().FullName);
                Log.Debug(Environment.CommandLine);

                var commandLine = Environment.CommandLine;
                var arguments = commandLine.Split(new[] { "\"" }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(candidateArg => candidateArg.Trim())
                    .Where(trimmed => !string.IsNullOrEmpty(trimmed)).ToList();
                
                if (!arguments.Any())
                {
                    Log.Error("No VALSAFEN.Uninstaller arguments provided.");
                    return 1;
                }

                for (int i = 0; i < arguments.Count; i++)
                {
                    Log.Debug("ARG{0}={1}", i, arguments[i]);
                }

                // Entry 1 is required because it holds either the app path or the word uninstall.
                if (arguments.Count < 2)
                {
                    Log.Error("App path to uninstall is not passed in arguments");
                    return 1;
                }

                var appPath = arguments[1];
                // The flag is matched only against the last entry, ignoring case.
                var hideRebootPrompt = arguments.Last().Equals("hideRebootPrompt", StringComparison.OrdinalIgnoreCase);
                // params1 is entry 2 when present and not that closing flag (an empty company name
                // drops out of the split), otherwise empty. The Uninstall constructor receives it as
                // the company name.
                var params1 = (arguments.Count > (hideRebootPrompt ? 3 : 2)) ? arguments[2] : string.Empty;
                
                // In this mode entry 2 is passed as msiexec's whole argument string, the process
                // is started without waiting, and the Uninstall cleanup below is skipped.
                if (arguments[1].Equals("uninstall", StringComparison.OrdinalIgnoreCase))
                {
                    Process proc = new Process
                    {
                        StartInfo = new ProcessStartInfo(Path.Combine(Environment.SystemDirectory, "msiexec.exe"))
                        {
                            Arguments = ((arguments.Count > 2) ? arguments[2] : string.Empty)
                        }
                    };
                    proc.Start();
                    return 0;
                }
                
                Log.Info("AppPath to uninstall = [{0}]", appPath);

                if (string.IsNullOrEmpty(appPath))
                {
                    Log.Error("AppPath cannot be empty. Terminating uninstall process.");
                    return 1;
                }
                
                // Run performs all cleanup steps; an exception escaping it reaches the catch below
                // and makes Main return 1.
                var uninstall = new Uninstall(appPath, params1);
                uninstall.Run();

                var isSsrvMarked = ServiceUninstall.IsServiceMarkedForDeletion(ServiceUninstall.ObralioServiceName);

                // The | operator binds tighter than &&, so this reads (queued for reboot | service
                // marked) && !hideRebootPrompt. The non-short-circuit | evaluates both sides.
                if (uninstall.HasScheduledForDeleteFiles | isSsrvMarked && !hideRebootPrompt)
                {
                    var name = "You have to restart your computer to finish uninstallation. Restart now?";
                    
                    var result = MessageBox.Show(name, "Finish uninstallation.", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                   
                    if (DialogResult.Yes == result)
                    {
                        try
                        {
                            // Restarts after a 10-second delay. If shutdown.exe cannot be started,
                            // only a message is shown and Main still returns 0.
                            Process.Start(Path.Combine(Environment.SystemDirectory, "shutdown.exe"), "/r /t 10");
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                            MessageBox.Show("There is a problem with computer restart. Please restart manually.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return 1;
            }

            return 0;
        }
        
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // The finally block runs Application.Exit even if the cast or the logging throws.
                Exception ex = (Exception)e.ExceptionObject;
                
                Log.Fatal(ex, "Uninstaller - AppDomain.CurrentDomain.UnhandledException");
            }
            finally
            {
                Application.Exit();
            }
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                Exception ex = e.Exception;
                
                Log.Fatal(ex, "Uninstaller - Application.ThreadException");
            }
            finally
            {
                Application.Exit();
            }
        }
        
        /// <summary>
        /// Created on first use and then reused; Uninstall also logs through this one FileLogger,
        /// which writes Uninstall.log in the temp folder.
        /// </summary>
        internal static ILog Log => _log ?? (_log = new FileLogger(AppDataDir, "Uninstall.log"));
    }
}
