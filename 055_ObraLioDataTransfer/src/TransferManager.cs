/*
 * Copies every file in a source account's recovery catalog into a target account's online backup.
 * Init authenticates both accounts, rejects either one if it has the UltrasafeMax security type,
 * attaches a backup server to the source account and opens the SQLite factories. TransferData
 * needs a successful Init. It refreshes the source catalog, builds the target cloud, walks the
 * catalog tree and uploads each file. It then returns a summary built from the statistics that
 * CreateCloud installed. Progress text goes out through OnOperation, which Init also routes to the
 * log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using Operations.Logger;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.Caching;
using VALSAFEN.Client.Core.Engines.Backup.Statistics;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools.Throttling;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Web.Impl;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.ObraLio.Transfer;
using DorbeVex.ObraLio.Contracts;
using ObraLio.DataTransfer.Properties;

namespace ObraLio.DataTransfer
{
    public class TransferManager
    {
        private static readonly ILog log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);
        public delegate void OperationHandler(string message);

        private Account srcAccount;
        private Account targetAccount;
        private SqliteDatabaseFactory srcFactory;
        private SqliteDatabaseFactory targetFactory;
        /// <summary>
        /// The source recovery database, opened in Init and read by RefreshGrd and
        /// GetRecoveryFiles.
        /// </summary>
        private IDatabase srcRecoveryDb;
        /// <summary>
        /// Assigned only as a side effect of CreateCloud; TransferData reads it after the uploads.
        /// </summary>
        private IBackupStatistics statistics;
        /// <summary>
        /// The source binding, shared by the catalog refresh and every per-file download.
        /// </summary>
        private IWebBinding srcBinding;

        /// <summary>
        /// Starts with an empty handler, so raising the event never finds it null.
        /// </summary>
        public event OperationHandler OnOperation = message => { };

        /// <exception cref="AuthException"></exception>
        public bool Init(string sourceUsername, string sourcePwd, string targetUsername, string targetPwd)
        {
            // These guards run before the try block, so their exceptions reach the caller rather
            // than becoming a false result.
            Guard.AgainstNullOrEmpty(sourceUsername, "sourceUsername");
            Guard.AgainstNullOrEmpty(sourcePwd, "sourcePwd");
            Guard.AgainstNullOrEmpty(targetUsername, "targetUsername");
            Guard.AgainstNullOrEmpty(targetPwd, "targetPwd");

            try
            {
                // From here on, every message raised through OnOperation is also written to the
                // log as info.
                OnOperation += message => log.Info(message);

                var authService = new AuthService();

                // Auth source account
                OnOperation(Resources.TransferManager_Init_Authenticating_EventMsg + sourceUsername);
                srcAccount = authService.Auth(new Credentials { Login = sourceUsername, Password = sourcePwd }, null, null);

                // Checked right after authentication, before any backup server or database is set
                // up for the account.
                if (srcAccount.SecurityType == SecurityType.UltrasafeMax)
                {
                    OnOperation(Resources.TransferManager_Init_UltrasafeMax_accounts_are_not_allowed_EventMsg);
                    return false;
                }

                srcBinding = WS.Binding;
                var credentials = new CredentialsProvider(srcAccount);
                // Later, BackupsetRecoveryFile.OpenRead reads this BackupServer to fetch the
                // decryption secret.
                srcAccount.BackupServer = new BackupServer(credentials, Environment.MachineName, srcBinding);
                OnOperation(Resources.TransferManager_Init_Success_EventMsg);

                // Auth target account
                OnOperation(Resources.TransferManager_Init_Authenticating_EventMsg + targetUsername);
                targetAccount = authService.Auth(new Credentials { Login = targetUsername, Password = targetPwd }, null, null);

                if (targetAccount.SecurityType == SecurityType.UltrasafeMax)
                {
                    OnOperation(Resources.TransferManager_Init_UltrasafeMax_accounts_are_not_allowed_EventMsg);
                    return false;
                }

                OnOperation(Resources.TransferManager_Init_Success_EventMsg);

                // init GRD and factories
                srcFactory = new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, srcAccount.Login);
                // Only the source gets a recovery database here; the target factory opens its
                // databases later, in CreateCloud.
                srcRecoveryDb = srcFactory.NewRecoverDatabase();

                targetFactory = new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, targetAccount.Login);
            }
            catch (AuthException e)
            {
                // Only authentication failures become a false result; any other exception reaches
                // the caller.
                OnOperation(string.Format(Resources.TransferManager_Init_Authentication_exception__0_EventMsg, e.Message));
                return false;
            }

            return Initialized;
        }

        private bool Initialized
        {
            get
            {
                // True as soon as both account fields hold a value.
                return srcAccount != null && targetAccount != null;
            }
        }

        private void RefreshGrd()
        {
            if (!Initialized)
            {
                throw new NotInitializedException();
            }

            OnOperation(Resources.TransferManager_RefreshGrd_Refreshing_GRD__EventMsg);
            var recoveryService = RecoveryService.Get(srcAccount, srcRecoveryDb);
            var task = recoveryService.StartRefresh(srcBinding);
            // Blocks until the refresh ends, so the catalog walk in TransferData sees current
            // data.
            task.Wait();
            OnOperation(Resources.TransferManager_RefreshGrd_GRD_refreshed_EventMsg);
        }

        public string TransferData()
        {
            if (!Initialized)
            {
                throw new NotInitializedException();
            }

            var uploadWatch = new Stopwatch();
            var sb = new StringBuilder();

            // The refresh has to come first so the walk sees fresh data, and CreateCloud has to
            // come before the loop because it assigns statistics.
            RefreshGrd();
            var cloud = CreateCloud();

            uploadWatch.Start();

            // The catalog is walked lazily, so reading directories alternates with uploading
            // files.
            foreach (var file in GetRecoveryFiles())
            {
                OnOperation(Resources.TransferManager_TransferData_Processing_EventMsg + file.Path());
                // Each wrapper downloads from the source account through the source binding, while
                // the cloud belongs to the target account.
                Upload(cloud, new BackupsetRecoveryFile(file, srcAccount, srcBinding));
            }

            // The elapsed time goes to the console and not through OnOperation, so it is not
            // logged.
            Console.WriteLine(Resources.TransferManager_TransferData_Elapsed___0__ms_EventMsg, uploadWatch.ElapsedMilliseconds);

            // Three lines, for uploaded, failed and unchanged files, each giving a count and a
            // size.
            sb.AppendFormat(Resources.TransferManager_TransferData_Uploaded_0_1__EventMsg, statistics.UploadedFilesCount, statistics.UploadedFilesSize);
            sb.AppendLine();
            sb.AppendFormat(Resources.TransferManager_TransferData_Failed__0__1__EventMsg, statistics.FailedFilesCount, statistics.FailedFilesSize);
            sb.AppendLine();
            sb.AppendFormat(Resources.TransferManager_TransferData_Unchanged__0__1__EventMsg, statistics.UnchangedFilesCount, statistics.UnchangedFilesSize);

            return sb.ToString();
        }

        /// <exception cref="OperationCanceledException"></exception>
        private ICloud CreateCloud()
        {
            var eventBus = new EventBus();
            // One cancellation object is shared by the session, the metadata cloud and the cloud
            // factory.
            var player = new EmptyCancellation();
            var instantSpeedCalculator = new InstantSpeedCalculator(eventBus);
            // Each run is an online backup with a new session id. Batch sizes start at 32768 bytes
            // and grow by a factor of 2 up to 131072, within a 4194304-byte limit.
            var session = new OnlineBackupSession(targetAccount, new Request { Type = BackupType.Online }, 
                new ExponentialGrowthBatcher(4194304L, 32768, 131072, 2), player, eventBus, 
                new ProtectRepository(targetFactory.NewProtectDatabase(new object()).Result), statistics = new OnlineBackupStatistics(eventBus, false), instantSpeedCalculator, 
                new Throttler(instantSpeedCalculator, targetAccount.Settings), Guid.NewGuid());
            // The cache sits on the target's config database and uses the session's bus,
            // cancellation and fingerprint calculator.
            var cache = Cache.New(targetFactory.NewConfigDatabase(), new CacheParams(session.Account, session.NetworkManager)
                                  { EventBus = session.Bus, UserCancellation = session.UserCancellation,
                                    FingerprintCalculator = session.FingerprintCalculator });
            return CloudFactories.Create(session, new MetaDataCloud(session, cache, player), player);
        }

        private void Upload(ICloud cloud, BackupsetRecoveryFile file)
        {
            // The fingerprint comes from the file's catalog size and modification time, and it is
            // attached to the file before the exclusion check reads it.
            var print = new Fingerprint(file, file.Size, string.Empty, file.ModificationTimeUtc());
            file.Fingerprint = print;
            // Exclude returns the files that still need protecting, so a file the target already
            // holds gives an empty result.
            var filtered = cloud.MetaDataCloud.Exclude(new[] { file }, new CloudFingerprintCalculator(cloud, null), cloud);
            if (filtered.Count > 0)
            {
                cloud.Protect(new[] {print}, true);
            }
            else
            {
                OnOperation(string.Format(Resources.TransferManager_Upload_File__0__is_already_protected_EventMsg, file.Path()));
            }
        }

        private IEnumerable<RecoveryFile> GetRecoveryFiles()
        {
            var store = new RecoveryStore(srcRecoveryDb, null);
            var systems = store.GetSystems(true);

            // A stack gives a depth-first walk: the last container pushed is expanded next.
            var filesQueue = new Stack<DataUnit>();
            foreach (var system in systems)
            {
                // Each system is a root container, and the walk starts from it.
                filesQueue.Push(system);
            }

            while (filesQueue.Count > 0)
            {
                var dir = filesQueue.Pop();
                foreach (var child in dir.Children(false, null))
                {
                    if (child.IsContainer)
                    {
                        // Containers are expanded later, while leaf entries are yielded at once.
                        filesQueue.Push(child);
                    }
                    else
                    {
                        // The "as" cast yields null for a leaf entry that is not a RecoveryFile.
                        var recoveryFile = child as RecoveryFile;
                        yield return recoveryFile;
                    }
                }
            }
        }
    }
}
