using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using DorbeVex.Client.Library;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Logging;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Integration.Log4net;

namespace VALSAFEN.Client.Core.Init
{
    /// <summary>
    /// The start-up steps that programs run first, in this order: logging, the local databases,
    /// the web services.
    /// </summary>
    public static class Bootstrapper
    {
        private static readonly object ProtectSyncObj = new object();

        /// <summary>
        /// Hands the log factory to the log manager of the shared context; without one the
        /// log4net factory (log4net.config) is used.
        /// </summary>
        public static void SetupLogger(LoggerFactoryBase factory = null)
        {
            Directory.CreateDirectory(ApplicationSettings.LogsFolder);

            factory = factory ?? new Log4netFactory();
            factory.Init();
            Context.I.LogManager.Setup(factory);
        }

        /// <summary>
        /// Creates the data folder and creates or upgrades the config and statistics databases;
        /// with a user name, that account's recover and protect databases too. The passwords and keys
        /// stored there are protected with DPAPI at machine scope, since the service and the upload
        /// agent read what the client stored.
        /// </summary>
        public static void SetupDatabase(string userName = null)
        {
            ProtectString.Setup(new WindowsStringProtection(DataProtectionScope.LocalMachine));

            string folder = ApplicationSettings.CommonApplicationDataFolder;
            Directory.CreateDirectory(folder);

            var factory = new SqliteDatabaseFactory(folder, userName);
            factory.NewConfigDatabase();
            factory.NewStatisticsDatabase();

            if (string.IsNullOrEmpty(userName))
                return;

            factory.NewRecoverDatabase();
            Task.Run(() => factory.NewProtectDatabase(ProtectSyncObj)).Wait();
        }

        /// <summary>
        /// Binds the web services to the servers of the config file (UrlInfiniscale,
        /// UrlCentralManagement, UrlEmailRelay) and to the account's backup and upload hosts.
        /// </summary>
        public static void SetupWeb(string backupServer = null, string uploadServer = null, bool uploadViaSsl = false)
        {
            WS.Binding = new FailOverWebBinding(
                ApplicationSettings.UrlInfiniscale,
                backupServer,
                uploadServer,
                ApplicationSettings.UrlCentralManagement,
                ApplicationSettings.UrlEmailRelay,
                uploadViaSsl);
        }
    }
}
