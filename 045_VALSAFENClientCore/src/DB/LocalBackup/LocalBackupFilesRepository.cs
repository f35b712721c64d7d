using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DorbeVex.Common.DB;

namespace VALSAFEN.Client.Core.DB.LocalBackup
{
    /// <summary>
    /// The LocalBackupFiles table of the catalog kept beside a local backup (lbprotect.db): one row
    /// per archive written to the local backup folder, keyed by the archive's name.
    /// </summary>
    public class LocalBackupFilesRepository : ILocalBackupFilesRepository
    {
        private readonly IDatabase _db;

        public LocalBackupFilesRepository(IDatabase db)
        {
            _db = Guard.AgainstNull(db, nameof(db));
        }

        public void InsertOrUpdate(IReadOnlyCollection<LocalBackupArchive> rows)
        {
            foreach (var row in rows)
            {
                _db.ExecuteNonQuery("INSERT OR REPLACE INTO LocalBackupFiles (archiveName, filePath, backupDate, modifiedDate, isBaseline, fileSha256hash) VALUES (?, ?, ?, ?, ?, ?)",
                    row.ArchiveName, row.FilePath, row.BackupDate, row.ModifiedDate, row.IsBaseline, row.FileSha256hash);
            }
        }

        public void Delete(string fileName)
        {
            _db.ExecuteNonQuery("DELETE FROM LocalBackupFiles WHERE filePath = ?", fileName);
        }

        public void Delete(IReadOnlyCollection<string> files)
        {
            foreach (var file in files)
            {
                Delete(file);
            }
        }

        public IEnumerable<LocalBackupArchive> ExecuteReader()
        {
            return _db.ExecuteReader("SELECT * FROM LocalBackupFiles").Select(ToArchive);
        }

        public IEnumerable<LocalBackupRecoveryData> ExecuteRecoveryDataReader(CancellationToken cancel)
        {
            foreach (var row in _db.ExecuteReader("SELECT filePath, MAX(backupDate) AS backupDate FROM LocalBackupFiles GROUP BY filePath"))
            {
                cancel.ThrowIfCancellationRequested();
                yield return new LocalBackupRecoveryData { FilePath = row.As<string>("filePath"), BackupDate = row.As<DateTime>("backupDate") };
            }
        }

        public List<LocalBackupArchive> GetByFilePath(string filePath)
        {
            return _db.ExecuteQuery("SELECT * FROM LocalBackupFiles WHERE filePath = ? ORDER BY backupDate", filePath).Select(ToArchive).ToList();
        }

        public LocalBackupArchive GetByArchiveName(string archiveName)
        {
            var row = _db.ExecuteQueryOne("SELECT * FROM LocalBackupFiles WHERE archiveName = ?", archiveName);
            return row == null ? null : ToArchive(row);
        }

        public IEnumerable<LocalBackupArchive> GetByHashes(IEnumerable<string> hashes)
        {
            return hashes.Distinct().SelectMany(hash => _db.ExecuteQuery("SELECT * FROM LocalBackupFiles WHERE fileSha256hash = ?", hash)).Select(ToArchive).ToList();
        }

        private static LocalBackupArchive ToArchive(DatabaseRow row)
        {
            return new LocalBackupArchive
            {
                ArchiveName = row.As<string>("archiveName"),
                FilePath = row.As<string>("filePath"),
                BackupDate = row.As<DateTime>("backupDate"),
                ModifiedDate = row.As<DateTime>("modifiedDate"),
                IsBaseline = row.As<bool>("isBaseline"),
                FileSha256hash = row.As<string>("fileSha256hash"),
            };
        }
    }
}
