/*
 * Contract for the local backup store: back up one DataUnit within a session, recover a file by
 * name to a target path, delete units, look up archive records by file name, archive name or
 * hashes, stream recovery data and Flush.
 */
namespace DorbeVex.Client.Library.Core.LocalBackup
{
    using VALSAFEN.Client.Core;
    using VALSAFEN.Client.Core.DB.LocalBackup;
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;
    using System.Collections.Generic;

    public interface ILocalBackupServer
    {
        /// <summary>
        /// A caller that already holds a fingerprint passes it as earlyLoadedFingerprint; force
        /// defaults to false.
        /// </summary>
        void BackupLocally( DataUnit fileUnit, Fingerprint earlyLoadedFingerprint, IBackupSession session,
                            bool force = false );

        /// <summary>
        /// The token lets the recovery be cancelled, and both progress callbacks are optional,
        /// defaulting to null.
        /// </summary>
        void RecoverFile( string fileName, string targetPath, System.Threading.CancellationToken token,
                          LocalBackupChanged localBackupChanged = null, LocalBackupBytesRead localBackupBytesRead = null );

        void DeleteUnits( IEnumerable<DataUnit> units, bool force = false );

        void DeleteUnit( DataUnit unit, bool force = false );

        /// <summary>
        /// Follows the Try pattern: the bool reports whether a match was found and the archive
        /// comes back through the out parameter.
        /// </summary>
        bool TryGetArchiveData( string fileName, out LocalBackupArchive archive );

        bool TryGetArchiveDataByArchiveName( string archiveName, out LocalBackupArchive archive );

        /// <summary>
        /// Takes its own cancellation token, so a long read of recovery data can be stopped while
        /// it is being enumerated.
        /// </summary>
        IEnumerable<LocalBackupRecoveryData> ExecuteRecoveryDataReader(System.Threading.CancellationToken cancel);

        IEnumerable<LocalBackupArchive> GetArchiveDataByHashes( IEnumerable<string> hashes );

        void Flush();
    }
}
