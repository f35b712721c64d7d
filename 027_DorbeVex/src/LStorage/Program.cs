using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace LStorage
{
    static class Program
    {
        /// <summary>
        /// The logger is named after the declaring type, Program.
        /// </summary>
        private static readonly Operations.Logger.ILog log = Operations.Logger.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Handlers are attached before any form is created so failures during startup are
            // logged too. ThreadException covers exceptions on the UI thread, and the application
            // keeps running after the dialog.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            Application.ThreadException += OnThreadException;
            log.Debug(String.Format("STARTING APPLICATION [{0}]", Assembly.GetExecutingAssembly().GetName().Name));
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new DorbeVex.LocalBackup.LocalBackupContext(args));
        }



        /// <summary>
        /// Shows the exception's details in a message box.
        /// </summary>
        /// <param name="ex">The exception to report.</param>
        private static void ShowThreadExceptionDialog(Exception ex)
        {
            MessageBox.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Method called if an exception is partained that was not caught in some other place on Windows Forms threads.
        /// </summary>
        /// <param name="sender">The object that raised the unhandled exception</param>
        /// <param name="e">The exception event arguements that where raised</param>
        private static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            log.Fatal(e.Exception, "Application.ThreadException - Unhandled exception");
            ShowThreadExceptionDialog(e.Exception);
        }

        /// <summary>
        /// Method called if an exception is partained that was not caught in some other place on background threads.
        /// </summary>
        /// <param name="sender">The object that raised the unhandled exception</param>
        /// <param name="args">The exception event arguements that where raised</param>
        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            Exception ex = (Exception)args.ExceptionObject;
            log.Fatal(ex, "AppDomain.CurrentDomain.UnhandledException - Unhandled exception");
            // A non-terminating exception is only logged; the dialog appears only when the runtime
            // is about to end the process.
            if (args.IsTerminating)
                ShowThreadExceptionDialog(ex);
        }

        /// <summary>
        /// Full weekday and month names, a two-digit day, and a 12-hour clock with seconds and
        /// AM/PM.
        /// </summary>
        public static string TimeFormat
        {
            get
            {
                return "dddd, MMMM dd, yyyy h:mm:ss tt";
            }
        }
    }
}
