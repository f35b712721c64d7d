using System;
using System.Threading;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.LocalBackup;
using VALSAFEN.Client.Core.LocalBackup.Impl;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using Operations;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl
{
    /// <summary>
    /// The account's local backup: hands each action the local backup server of the account's
    /// destination folder (045's LocalBackupServer over the catalog beside it, lbprotect.db) and
    /// makes the uploader that copies backed-up units there. With local backup off or no folder
    /// set, an action fails with LocalBackupServerMissingException, which TryExecute logs and
    /// throws only when asked to.
    /// </summary>
    public class LocalBackupManager : Logged, ILocalBackupManager
    {
        private const int RetryCount = 3;

        private readonly Account _account;

        public LocalBackupManager(Account account)
        {
            _account = Guard.AgainstNull(account, nameof(account));
        }

        public void TryCreateCache(CancellationToken cancel)
        {
            TryExecute(server => server.ExecuteRecoveryDataReader(cancel));
        }

        public void AddLocalBackupTreeToRoot(Root root, RecoveryFilter filter = null)
        {
            // Like the other actions: without a local backup server TryExecute logs the missing
            // server and the root keeps the online tree only. No local catalog tree is added yet.
            TryExecute(server => { });
        }

        public void TryExecute(Action<ILocalBackupServer> action, bool throwException = false, bool retryPolicy = false)
        {
            int attempts = retryPolicy ? RetryCount : 1;
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    action(GetServer());
                    return;
                }
                catch (Exception ex) when (attempt < attempts && !(ex is LocalBackupServerMissingException))
                {
                    Log.Warn("Local backup action failed, attempt {0} of {1}: {2}", attempt, attempts, ex.Message);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Local backup action failed.");
                    if (throwException)
                    {
                        throw;
                    }

                    return;
                }
            }
        }

        public ILocalBackupUploader CreateLocalBackupUploader(IBackupSession session)
        {
            return new LocalBackupUploader(this, session);
        }

        private ILocalBackupServer GetServer()
        {
            var folder = _account.LocalBackupDestinationFolder;
            if (!_account.IsLocalBackupOn || string.IsNullOrEmpty(folder))
            {
                throw new LocalBackupServerMissingException(_account.Login);
            }

            var catalog = new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder).NewLBProtectDatabase(folder);
            return new LocalBackupServer(folder, new LocalBackupConfigRepository(), new LocalBackupFilesRepository(catalog));
        }

        public class LocalBackupServerMissingException : Exception
        {
            public LocalBackupServerMissingException(string login)
                : base($"No local backup server is available for {login}.")
            {
            }
        }
    }
}
