/*
 * Manages local backups: it builds a cache under a cancellation token, adds the local backup tree
 * to a Root with an optional RecoveryFilter, runs actions against an ILocalBackupServer and
 * creates an uploader bound to a backup session.
 */
using VALSAFEN.Client.Core.Engines.Domain;
namespace DorbeVex.Client.Library.Core.LocalBackup
{
    using System;
    using System.Threading;
    using DorbeVex.Client.Library.Core.Recovery;

    public interface ILocalBackupManager
    {
        void TryCreateCache( CancellationToken cancel );

        void AddLocalBackupTreeToRoot( Root root, RecoveryFilter filter = null );

        /// <summary>
        /// The action receives the ILocalBackupServer; both flags default to false, so by default
        /// exceptions are not rethrown and no retry policy is asked for.
        /// </summary>
        void TryExecute( Action<ILocalBackupServer> action, bool throwException = false, bool retryPolicy = false );

        ILocalBackupUploader CreateLocalBackupUploader( IBackupSession session );
    }
}
