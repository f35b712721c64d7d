/*
 * Stores local backup archive records, which are written in batches and queried by file path,
 * archive name or hashes.
 */
using System.Collections.Generic;
using System.Threading;

namespace VALSAFEN.Client.Core.DB.LocalBackup
{
    public interface ILocalBackupFilesRepository
    {
        void InsertOrUpdate(IReadOnlyCollection<LocalBackupArchive> rows);

        void Delete(string fileName);

        IEnumerable<LocalBackupArchive> ExecuteReader();

        /// <summary>
        /// The only read here that accepts a CancellationToken from the caller.
        /// </summary>
        IEnumerable<LocalBackupRecoveryData> ExecuteRecoveryDataReader(CancellationToken cancel);

        /// <summary>
        /// Returns a list of archives, while GetByArchiveName returns a single archive.
        /// </summary>
        List<LocalBackupArchive> GetByFilePath(string filePath);

        LocalBackupArchive GetByArchiveName(string archiveName);

        void Delete(IReadOnlyCollection<string> files);

        IEnumerable<LocalBackupArchive> GetByHashes(IEnumerable<string> hashes);
    }
}
