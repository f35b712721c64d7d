/*
 * Prepares the machine-wide environment before the host opens. It makes sure the common
 * application data folder exists, grants the built-in Users group full access to it, then sets up
 * the database, web settings and the calling thread's culture. Every failure is logged and
 * swallowed, so Bootstrap returns normally and InitializeService goes on to the COM security and
 * host steps even if a step here failed.
 */
namespace DorbeVex.ObraLio.Service
{
    using System;
    using System.IO;
    using System.Reflection;
    using Operations.Logger;
    using VALSAFEN.Client.Core.Logging;
    using DorbeVex.Client.Library;
    using DorbeVex.Common;
    using System.Security.Principal;
    using VALSAFEN.Client.Core.Init;
    using VALSAFEN.Client.Core.Localization;
    using VALSAFEN.Client.Core.Settings;
    using VALSAFEN.Client.Core.Tools;

    internal class ServiceBootstrapper
    {
        /// <summary>
        /// GetCurrentMethod here is the static initializer, so DeclaringType is
        /// ServiceBootstrapper.
        /// </summary>
        private static readonly ILog log = LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        internal static void Bootstrap()
        {
            try
            {
                string folder = ApplicationSettings.CommonApplicationDataFolder;
                if (!Directory.Exists(folder))
                {
                    log.Debug("Creating app data folder - {0}", folder);
                    // CreateDirectory also creates any missing parent folders.
                    Directory.CreateDirectory(folder);
                    log.Debug("Ok");
                }

                log.Debug("Setting up security permissions for {0}", folder);
                bool res;
                // Windows ACLs are absent under Mono (GetAccessControl throws): here the folder keeps
                // its permissions and the bootstrap goes on to the database and web setup.
                try { res = AccessControl.SetFullAccessToFolder(folder, WellKnownSidType.BuiltinUsersSid); }
                catch (PlatformNotSupportedException) { res = false; }
                // A false result is only logged, and setup continues.
                if (res)
                {
                    log.Debug("Ok");
                }
                else
                {
                    log.Error("Failed to set permissions");
                }

                { log.Debug("Setup database..."); }
                // An exception here skips web setup and the culture step, because the outer catch
                // ends Bootstrap.
                Bootstrapper.SetupDatabase(null);
                { log.Debug("OK."); }

                { log.Debug("Setup Web..."); }
                Bootstrapper.SetupWeb(null, null, false);
                { log.Debug("OK."); }

                // Set thread culture settings
                LocalizationManager.SetAppCultureToCurrentThread();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }
    }
}
