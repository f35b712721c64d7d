namespace VALSAFEN.Client.Core.Engines.Backup.LocalBackup
{
    /// <summary>
    /// Local Backup SQLite DB wrapper
    /// </summary>
    public interface ILocalBackupServer
    {
        /// <summary>
        /// using dataUnit info and copy data to archive
        /// </summary>
        /// <param name="fileUnit"></param>
        /// <param name="earlyLoadedFingerprint">fingerprint for fileUnit computed early</param>
        /// <param name="session">Current backup session.</param>
        /// <param name="force">skip lock check flow</param>
        void BackupLocally(VALSAFEN.Client.Core.Engines.Domain.DataUnit fileUnit, VALSAFEN.Client.Core.Engines.Domain.Fingerprint earlyLoadedFingerprint, VALSAFEN.Client.Core.Engines.Backup.IBackupSession session, bool force = false);

        /// <summary>
        /// Calls back through localBackupChanged and localBackupBytesRead only when they are
        /// supplied; both default to null.
        /// </summary>
        void RecoverFile(string fileName, string targetPath, System.Threading.CancellationToken token, VALSAFEN.Client.Core.Engines.Backup.LocalBackup.LocalBackupChanged localBackupChanged = null,
            VALSAFEN.Client.Core.Engines.Backup.LocalBackup.LocalBackupBytesRead localBackupBytesRead = null);

        /// <summary>
        /// With force true the lock check is skipped, matching the force flag of BackupLocally.
        /// </summary>
        void DeleteUnits(System.Collections.Generic.IEnumerable<VALSAFEN.Client.Core.Engines.Domain.DataUnit> units, bool force = false);

        void DeleteUnit(VALSAFEN.Client.Core.Engines.Domain.DataUnit unit, bool force = false);

        /// <summary>
        /// Follows the Try pattern: returns false when no archive row matches fileName, and archive
        /// is then not to be used.
        /// </summary>
        bool TryGetArchiveData(string fileName, out VALSAFEN.Client.Core.DB.LocalBackup.LocalBackupArchive archive);

        bool TryGetArchiveDataByArchiveName(string archiveName, out VALSAFEN.Client.Core.DB.LocalBackup.LocalBackupArchive archive);

        /// <summary>
        /// Yields rows lazily, so the cancel token is observed while the caller enumerates, not
        /// when the call is made.
        /// </summary>
        System.Collections.Generic.IEnumerable<VALSAFEN.Client.Core.DB.LocalBackup.LocalBackupRecoveryData> ExecuteRecoveryDataReader(System.Threading.CancellationToken cancel);

        /// <summary>
        /// Gets archive data by list of fileHashes collection. So provides rows from Archive table (shared archive)
        /// </summary>
        /// <param name="hashes"></param>
        /// <returns></returns>
        System.Collections.Generic.IEnumerable<VALSAFEN.Client.Core.DB.LocalBackup.LocalBackupArchive> GetArchiveDataByHashes(System.Collections.Generic.IEnumerable<string> hashes);

        /// <summary>
        /// Call after a batch of BackupLocally or DeleteUnits calls so their pending work is
        /// written out.
        /// </summary>
        void Flush();
    }
}
