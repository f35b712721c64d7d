/*
 * Runs a single-instance cleanup of private storage for every stored account. It hooks fatal crash
 * logging, sets up logging and operation statistics, then takes a named mutex before setting up
 * the database and web access. It then authenticates each account and cleans that user's storage,
 * logging per-account failures without stopping the loop.
 */
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.CleanUp;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Logging.CrashReport;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedContext;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VALSAFEN.CleanUp
{
    static class Program
    {
        /// <summary>
        /// The process only owns the mutex on creation if no other process already holds this name.
        /// </summary>
        private static readonly Mutex Mutex = new Mutex(true, "28462CF7-FD7C-4360-A772-4ABC97BC528A");
        internal static readonly ILog Log = Context.I.LogManager.GetFileLog(nameof(CleanUp));

        [STAThread]
        private static async Task Main()
        {
            using var appOperation = new Operations.AppWorkingOperation(() => Log);

            Design.Mode = false;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            Bootstrapper.SetupLogger();

            Operations.Operation.Settings = new OperationsSettingsVALSAFEN();
            appOperation.SetLogStatisticsPeriod(TimeSpan.FromMinutes(Config.Instance.WriteStatisticsEveryMinutes));
            appOperation.Publish();
            using var op = Context.I.Operation();

            // The zero timeout makes this a non-blocking check, so a second instance logs and ends
            // instead of waiting.
            if (Mutex.WaitOne(TimeSpan.Zero, true))
            {
                using var op2 = op.Operation("Cleaning Up garbage on Private Storage if present...");
                Bootstrapper.SetupDatabase();
                Bootstrapper.SetupWeb();

                // Blocks until every account is handled, so the mutex is released only after
                // cleanup finishes.
                DoCleanUp().GetAwaiter().GetResult();

                Mutex.ReleaseMutex();
            }
            else
            {
                op.Info("CleanUp is already running...");
            }
        }

        private static async Task DoCleanUp()
        {
            using var op = Log.Operation();

            var accountRepo = new AccountRepository(DB.Config());

            var accounts = accountRepo.LoadAll();

            op.Info($"{accounts.Count()} account(s) was found");

            // With no accounts, neither the auth service nor the cleanup engine is created.
            if (!accounts.Any())
                return;

            var authService = AuthServiceFactory.Create();

            var cleanupEngine = new PrivateStorageCleanUpEngine();
            using var op2 = op.Operation("GetAccountInfo");
            foreach (var account in accounts)
            {
                // Authentication and cleanup share one try, so a failure in either is logged under
                // the same message and the next account still runs.
                try
                {
                    var user = authService.Auth(account.Credentials, null, null);

                    await cleanupEngine.CleanUpAccount(user);
                }
                catch (Exception exc)
                {
                    op2.Error(exc, "Failed to authenticate");
                }
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                // If the thrown object is not an Exception, this cast throws, but the finally
                // block still ends the process.
                var exc = (Exception)e.ExceptionObject;
                Log.Fatal(exc, "AppDomain.CurrentDomain.UnhandledException");
            }
            finally
            {
                // Kill runs in finally so the process ends even if logging itself fails.
                Process.GetCurrentProcess().Kill();
            }
        }
    }
}
