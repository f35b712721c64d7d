/*
 * Local backup operations: creating the cache under a CancellationToken, adding local backup
 * contents to a recovery Root, running actions against an ILocalBackupServer, and making uploaders
 * for a session.
 */
using System;
using System.Threading;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;

namespace VALSAFEN.Client.Core.Engines.Backup.LocalBackup
{
    public interface ILocalBackupManager
    {
        void TryCreateCache(CancellationToken cancel);

        void AddLocalBackupTreeToRoot(Root root, RecoveryFilter filter = null);

        /// <summary>
        /// throwException and retryPolicy both default to false.
        /// </summary>
        void TryExecute(Action<ILocalBackupServer> action, bool throwException = false, bool retryPolicy = false);
        ILocalBackupUploader CreateLocalBackupUploader(IBackupSession session);
    }
}
