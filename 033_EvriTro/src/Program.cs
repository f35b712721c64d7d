/*
 * Entry point of the live-protect process. It sets up operation logging and global exception
 * handlers, then requires exactly two command-line arguments. After that it initialises the
 * database, web and culture, and builds a LiveProtectEngine for the user named by the first
 * argument, using a five-second timer. The engine lives inside a using block around
 * Application.Run, so it is disposed when the message loop ends.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.DB.Repositories;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedContext;
using DorbeVex.Client.Library.UI;

namespace EvriTro 
{
    public class Program
    {
        internal static ILog Log;

        protected Program()
        {
        }

        /// <summary>
        /// WinForms requires a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            using AppWorkingOperation mainOperation = new AppWorkingOperation(() => Log);
            Operation.Settings = new OperationsSettingsVALSAFEN();
            // Both handlers are attached before the logger and database setup.
            Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Design.Mode = false;
            Bootstrapper.SetupLogger();
            Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);
            // The statistics period comes from a configured number of minutes.
            mainOperation.SetLogStatisticsPeriod(System.TimeSpan.FromMinutes(Config.Instance.WriteStatisticsEveryMinutes));

            mainOperation.Publish();
            RebrandingHolder.ApplyLastRebranding();
            // With the wrong argument count, the message is shown and Main returns before the
            // database or engine are set up. Application.Exit has no message loop to stop at this
            // point.
            if (args.Length != 2)
            {
                Log.Info("Wrong parameters count. Application is terminating its work");
                ElriVia.Show(null, "Wrong parameters count. Application is terminating its work", "LiveProtect", ElriViaButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return;
            }

            Bootstrapper.SetupDatabase();
            Bootstrapper.SetupWeb();
            LocalizationManager.SetAppCultureToCurrentThread();

            // Only the first argument, the user name, is read here.
            string userName = args[0];
            BackupsetRepository repository = new BackupsetRepository();

            BackupRunner backupRunner = new BackupRunner(userName);
            // Sets the timer interval that drives the engine's ticks.
            LiveProtectEngineTimer liveProtectEngineTimer = new LiveProtectEngineTimer(TimeSpan.FromSeconds(5));
            WatcherFactory watcherFactory = new WatcherFactory();

            // Application.Run blocks until the application exits; disposing the engine afterwards
            // tears down its timer and watchers.
            using (LiveProtectEngine liveProtectEngine = new LiveProtectEngine(userName, backupRunner, repository, liveProtectEngineTimer, watcherFactory))
                Application.Run(new LiveProtectApplicationContext()); 
        }

        /// <summary>
        /// Logs, shows a message box and then exits in the finally block. The exit still happens if
        /// the cast or the dialog throws.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                Exception exception = (Exception) e.ExceptionObject;
                Log.Fatal(exception, "AppDomain.CurrentDomain.UnhandledException");
                MessageBox.Show(ErrorMessage(exception), "Live Protect - Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Application.Exit();
            }
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Exception exception = e.Exception;
            Log.Fatal(exception, "Application.ThreadException");
            DialogResult result = 
                    MessageBox.Show(ErrorMessage(exception), 
                                    "Live Protect - Application Error", 
                                    MessageBoxButtons.AbortRetryIgnore, 
                                    MessageBoxIcon.Error);

            // Only Abort exits; Retry and Ignore both let the message loop carry on.
            if (result == DialogResult.Abort)
                Application.Exit();
        }

        /// <summary>
        /// The text includes only the exception's Message, not its type or stack trace.
        /// </summary>
        private static string ErrorMessage(Exception exception)
        {
            return string.Format("Unhandled exception has occured while running application! Please contact support to get more information.\r\n\r\n {0}", exception.Message);
        }
    }
}
