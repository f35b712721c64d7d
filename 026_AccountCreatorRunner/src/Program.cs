/*
 * Console entry point that sets up the logger, database and web layers and records the current
 * Windows user's personal folders. It then runs AccountCreator once and discards its results.
 * Database setup comes before UpdateOsUserInfo and AccountCreator, both of which read DB.Config.
 * Exceptions inside Main are logged, and an unhandled-exception handler logs anything that escapes
 * elsewhere.
 */
using System;
using System.Reflection;
using System.Security.Principal;
using Operations.Logger;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Web;
using DorbeVex.Client.Library.Core.Impersonation;

namespace AccountCreatorRunner
{
    internal class Program
    {
        /// <summary>
        /// Starts as the NullLog and is replaced only after UpdateOsUserInfo, so errors logged
        /// before that point go to the NullLog.
        /// </summary>
        private static ILog _log = Context.I.LogManager.NullLog;
        
        private static void Main(string[] args)
        {
            Design.Mode = false;

            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            try
            {
                Bootstrapper.SetupLogger();
                Bootstrapper.SetupDatabase();
                Bootstrapper.SetupWeb();

                Global.FileSystemCache = new FileSystemCache();

                UpdateOsUserInfo();

                _log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

                var accountCreator = new AccountCreator();
                accountCreator.Run();
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        /// <summary>
        /// Saves the personal folders of the process user under its SID. It is skipped for
        /// LocalSystem and NetworkService and when no SID is available. Errors are logged and
        /// swallowed so that account creation still runs.
        /// </summary>
        private static void UpdateOsUserInfo()
        {
            try
            {
                if (WindowsUserContext.AmILocalSystem() || WindowsUserContext.AmINetworkService())
                {
                    return;
                }

                var sid = WindowsIdentity.GetCurrent().User;
                if (sid == null || string.IsNullOrEmpty(sid.Value))
                {
                    return;
                }

                string[] personalFolders = FolderHelper.GetPersonalFolders();

                var osUserRepository = new OsUserRepository(DB.Config());
                osUserRepository.Save(sid.Value, personalFolders);
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _log.Error(e.ExceptionObject);
        }
    }
}
