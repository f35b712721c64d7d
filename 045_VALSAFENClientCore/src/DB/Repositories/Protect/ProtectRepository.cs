/*
 * Keeps a per-file protection index in two tables: folder rows (id, folderPath) and file rows
 * keyed by folder id and file name, holding size, hash, modify, backup, delete and notification
 * dates. Full paths are split into folder path and file name by FileAndFolder before every lookup.
 * Readers, writers and fingerprint readers/writers each open their own connection, and a writer's
 * transaction stays open until Dispose. Cleaner operations, bulk writes and Config access run
 * under the static SyncObj lock, most of them through ExecWithLock on a fresh connection.
 * Disposing a cleaner drops folder rows that no file row references.
 */
using DorbeVex.Common.DB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.DB.Schemas;
using VALSAFEN.Client.Core.Engines.Domain;
using Operations.Logger;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect
{
    /// <summary>
    /// Hands out short-lived readers, writers and cleaners over one injected database, and also
    /// offers locked bulk helpers that wrap them.
    /// </summary>
    public class ProtectRepository : IProtectRepository
    {
        /// <summary>
        /// Platform directory separator. FixPathDelimiter appends it so that folder prefixes used
        /// with LIKE end at a folder boundary.
        /// </summary>
        private static readonly char PathDelimiter = System.IO.Path.DirectorySeparatorChar;
        /// <summary>
        /// Static, so every ProtectRepository instance in the process shares one lock. Cleaner
        /// operations and bulk methods therefore run one at a time across all instances.
        /// </summary>
        private static readonly object SyncObj = new object();
        private readonly IProtectRepositoryDatabase _db;

        public ProtectRepository(IProtectRepositoryDatabase db)
        {
            Guard.AgainstNull(db, nameof(db));
            _db = db;
        }

        #region ProtectRepository Reader/Writer/Cleaner

        /// <summary>
        /// The reader opens its connection and prepares its command in the constructor, so the
        /// caller must dispose it. No lock is taken here.
        /// </summary>
        public IProtectRepositoryReader OpenReader()
            => new ProtectRepositoryReader(_db);

        /// <summary>
        /// The writer opens a connection and begins a transaction right away. Rows written through
        /// it become durable only when it is disposed without a prior failure. The bulk Write
        /// method wraps this in SyncObj, and direct callers get no lock.
        /// </summary>
        public IProtectRepositoryWriter OpenWriter()
            => new ProtectRepositoryWriter(_db);

        /// <summary>
        /// The cleaner receives the void ExecWithLock overload as a delegate, so each of its
        /// operations runs on a newly opened connection while holding SyncObj.
        /// </summary>
        public IProtectRepositoryCleaner OpenCleaner()
            => new ProtectRepositoryCleaner(ExecWithLock);

        /// <summary>
        /// Looks up one file's full protection record by path, using a single command that is
        /// prepared once and reused for each call.
        /// </summary>
        private class ProtectRepositoryReader : IProtectRepositoryReader
        {
            private readonly IDbCommand _cmdRead;
            private readonly IDbConnection _connection;
            private readonly IDatabase _database;

            public ProtectRepositoryReader([NotNull] IDatabase database)
            {
                _database = database;
                _connection = database.NewConnection();
                _cmdRead = _connection.CreateCommand();
                _cmdRead.CommandText = @"
SELECT modifyDate, fileSize, sha256hash, backupDate, deleteDate, notificationDeletedSentOn, notificationMoveToCloudSentOn, notificationUnchangedSentOn 
FROM ProtectedFolders fld
JOIN ProtectedFiles fls
ON fld.id = fls.folderId
WHERE folderPath = ? AND fileName = ?";
                // The command is prepared once the connection is open. Each Read reuses it
                // with the folder and file parameters.
                _connection.Open();
                _cmdRead.Prepare();
            }

            /// <summary>
            /// The path is split into folder path and file name, which become the two parameters of
            /// the prepared join. An empty or null path is rejected by Guard, and a path with no
            /// stored row returns null.
            /// </summary>
            public IProtectRecord Read(string path)
            {
                Guard.AgainstNullOrEmpty(path, nameof(path));
                var fileAndFolder = new FileAndFolder(path, true);
                var row = _database.ExecuteOne(_cmdRead, fileAndFolder.FolderPath, fileAndFolder.FileName);
                if (row == null)
                    return null;

                // The writers store NULL when the backup date is default. A default value read
                // here is returned as the zero date with UTC kind rather than being passed through
                // ToUniversalTime.
                var backupDate = row.As<DateTime>("backupDate");
                var backupDateUtc = backupDate == default
                    ? new DateTime(1, 1, 1, 0, 0, 0, DateTimeKind.Utc)
                    : backupDate.ToUniversalTime();

                return new ProtectRecord(
                    path,
                    row.As<DateTime>("modifyDate"),
                    row.As<string>("sha256hash"),
                    row.As<long>("fileSize"),
                    backupDateUtc,
                    row.As<DateTime?>("deleteDate"),
                    row.As<DateTime?>("notificationDeletedSentOn"),
                    row.As<DateTime?>("notificationMoveToCloudSentOn"),
                    row.As<DateTime?>("notificationUnchangedSentOn")
                );
            }

            public void Dispose()
            {
                _cmdRead?.Dispose();
                _connection?.Dispose();
            }
        }

        /// <summary>
        /// Groups all Write calls into one transaction that begins in the constructor. Dispose
        /// commits that transaction unless a call threw, then closes the connection.
        /// </summary>
        private class ProtectRepositoryWriter : IProtectRepositoryWriter
        {
            private readonly IDbConnection _connection;
            private readonly IDatabase _database;
            private readonly IDbTransaction _transaction;
            /// <summary>
            /// Set by any exception in Write or ResetMoveToCloudNotificationDate. Once it is set,
            /// Dispose skips the commit, so nothing written through this writer is committed.
            /// </summary>
            private bool _isFailed;

            public ProtectRepositoryWriter([NotNull] IDatabase database)
            {
                _database = database;
                _connection = database.NewConnection();
                _connection.Open();
                _transaction = _connection.BeginTransaction();
            }

            /// <summary>
            /// Writes records in two passes. The first resolves or creates a folder id for each
            /// distinct folder, and the second upserts every file row under its folder id, all
            /// inside the writer's transaction.
            /// </summary>
            public void Write(IReadOnlyCollection<IProtectRecord> historyRecords)
            {
                try
                {
                    Guard.AgainstNull(historyRecords, nameof(historyRecords));

                    // Folder paths are lowercased before grouping, so "C:\Data\a.txt" and
                    // "c:\DATA\b.txt" share one lowercase folder key. Each folder is then looked
                    // up or inserted only once.
                    var recordsByFolder = historyRecords
                        .Select(item => new FileAndFolderProtectRecord(item))
                        .GroupBy(item => item.FolderPath.ToLowerInvariant())
                        .ToDictionary(item => item.Key, records => records.ToArray());

                    var folders = recordsByFolder.Keys;
                    var foldersId = new Dictionary<string, long>();
                    // Starting point for new folder ids. The counter is incremented before each
                    // insert, so if this returns 41, the first two new folders get 42 and 43.
                    // Existing folders keep their stored id.
                    var nextFolderId = _database.GetRowID<long>("ProtectedFolders");
                    using var cmdReadFolderId = _connection.CreateCommand();
                    cmdReadFolderId.CommandText = @"
SELECT id FROM ProtectedFolders WHERE folderPath = ? LIMIT 1;";
                    using var cmdSetFolder = _connection.CreateCommand();
                    cmdSetFolder.CommandText = @"
INSERT INTO ProtectedFolders (id, folderPath) VALUES (?, ?);";
                    // A folder already in the table reuses its id. Otherwise a row is inserted
                    // with the next id, and the mapping is recorded for the file pass below.
                    foreach (var folder in folders)
                    {
                        var row = _database.ExecuteOne(cmdReadFolderId, folder);
                        if (row == null)
                        {
                            nextFolderId++;
                            _database.ExecuteNonQuery(cmdSetFolder, nextFolderId, folder);
                            foldersId.Add(folder, nextFolderId);
                        }
                        else
                            foldersId.Add(folder, (long)row["id"]);
                    }

                    using var cmd = _connection.CreateCommand();
                    // INSERT OR REPLACE makes each record an upsert: a row that conflicts on a
                    // unique constraint is replaced by the new values.
                    cmd.CommandText = @"
INSERT OR REPLACE INTO ProtectedFiles 
(folderId, fileName, modifyDate, fileSize, sha256hash, backupDate, deleteDate, notificationDeletedSentOn, notificationMoveToCloudSentOn, notificationUnchangedSentOn) 
VALUES 
(?, ?, ?, ?, ?, ?, ?, ?, ?, ?);";
                    foreach (var item in recordsByFolder)
                    {
                        var folderId = foldersId[item.Key];
                        // A default BackupDateUtc is written as NULL instead of the zero date. The
                        // readers turn it back into a default or null date.
                        foreach (var record in item.Value)
                            _database.ExecuteNonQuery(cmd,
                                folderId,
                                record.FileName,
                                record.Record.ModifyDateUtc,
                                record.Record.FileSize,
                                record.Record.Hash,
                                record.Record.BackupDateUtc == default ? null : (DateTime?) record.Record.BackupDateUtc,
                                record.Record.DeleteDate,
                                record.Record.NotificationDeletedSentOn,
                                record.Record.NotificationMoveToCloudSentOn,
                                record.Record.NotificationUnchangedSentOn);
                    }
                }
                catch (Exception)
                {
                    // The failure is recorded before rethrowing so Dispose does not commit a
                    // partly written batch.
                    _isFailed = true;
                    throw;
                }
            }

            /// <summary>
            /// Clears the move-to-cloud notification date for the files directly in one folder and
            /// returns how many rows changed. It uses its own connection and transaction, which
            /// commit immediately and independently of this writer's pending transaction.
            /// </summary>
            public int ResetMoveToCloudNotificationDate(string folder)
            {
                try
                {
                    // Lowercases the folder and leaves exactly one trailing separator, so the
                    // value matches stored folder paths. On Windows, "C:\Data\\" becomes
                    // "c:\data\". A null folder throws here, which also marks the writer failed.
                    folder = folder.ToLowerInvariant().TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;

                    int rowsAffected;
                    using (var conn = _database.NewConnection())
                    {
                        conn.Open();
                        using (var transaction = conn.BeginTransaction())
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = @"
UPDATE ProtectedFiles
SET notificationMoveToCloudSentOn = NULL
WHERE
notificationMoveToCloudSentOn IS NOT NULL AND
folderId IN (SELECT id FROM protectedFolders WHERE folderPath = ? LIMIT 1);";
                            rowsAffected = _database.ExecuteNonQuery(cmd, folder);
                            transaction.Commit();
                        }
                    }

                    return rowsAffected;
                }
                catch (Exception)
                {
                    _isFailed = true;
                    throw;
                }
            }

            /// <summary>
            /// Commits only if no call failed. In both cases the connection is disposed.
            /// </summary>
            public void Dispose()
            {
                if (!_isFailed)
                    _transaction.Commit();
                _connection.Dispose();
            }
        }

        /// <summary>
        /// Removes rows from the protection index by file, by folder, by folder tree, or by
        /// delete/skip path lists. Every operation goes through the locked connection delegate.
        /// </summary>
        private class ProtectRepositoryCleaner : IProtectRepositoryCleaner
        {
            /// <summary>
            /// Maps folder path to id case-insensitively. It is filled by CacheFolders, kept across
            /// calls so folders are queried only once, and emptied on Dispose. Folders not found in
            /// the table are never added.
            /// </summary>
            private readonly Dictionary<string, long> _foldersCache = new Dictionary<string, long>(StringComparer.InvariantCultureIgnoreCase);
            private readonly Action<Action<IDbConnection>> _execWithLock;

            public ProtectRepositoryCleaner([NotNull] Action<Action<IDbConnection>> execWithLock)
            {
                Guard.AgainstNull(execWithLock, nameof(execWithLock));
                _execWithLock = execWithLock;
            }

            /// <summary>
            /// Sorting by length ascending and building stacks puts the longest path on top of each
            /// stack, so DeleteImpl handles deeper paths before shorter ones. An empty delete list
            /// returns 0 without locking. A null skip list becomes an empty stack.
            /// </summary>
            public int Delete(IReadOnlyCollection<string> toDelete, IReadOnlyCollection<string> toSkip = null)
            {
                Guard.AgainstNull(toDelete, nameof(toDelete));

                var toDeleteStack = new Stack<string>(toDelete.OrderBy(item => item.Length));
                var toSkipStack = toSkip == null ? new Stack<string>() : new Stack<string>(toSkip.OrderBy(item => item.Length));

                if (!toDeleteStack.Any())
                    return 0;

                // ExecWithLock inside DeleteImpl takes SyncObj again on the same thread. This is
                // allowed because Monitor locks are re-entrant.
                lock (SyncObj)
                {
                    return DeleteImpl(toDeleteStack, toSkipStack);
                }
            }

            /// <summary>
            /// Deletes individual files by full path and returns the number of rows removed. Files
            /// are grouped by folder case-insensitively, folder ids are resolved through the cache,
            /// and all deletes share one transaction.
            /// </summary>
            public int DeleteFiles(IReadOnlyCollection<string> files, bool ignoreDeletedByPolicies)
            {
                Guard.AgainstNull(files, nameof(files));
                var rowsAffected = 0;

                _execWithLock(connection =>
                {
                    var factStructure = files
                        .Select(item => new FileAndFolder(FixNetPath(item), true))
                        .GroupBy(item => item.FolderPath, StringComparer.InvariantCultureIgnoreCase)
                        .ToDictionary(item => item.Key);

                    // Folder ids are resolved before the transaction begins. Any folder missing
                    // from the table stays out of the cache and its files are skipped below.
                    CacheFolders(factStructure.Keys.ToArray(), connection);

                    using (var transaction = connection.BeginTransaction())
                    using (var cmdDelFile = connection.CreateCommand())
                    {
                        cmdDelFile.CommandText = "DELETE FROM ProtectedFiles WHERE folderId = ? AND fileName = ?";
                        // With this flag, rows that carry a delete date or a deleted/unchanged
                        // notification date are kept. Only rows with none of these markers are
                        // removed.
                        if (ignoreDeletedByPolicies)
                            cmdDelFile.CommandText += " AND deleteDate IS NULL AND notificationDeletedSentOn IS NULL AND notificationUnchangedSentOn IS NULL";

                        foreach (var factFxFls in factStructure)
                        {
                            if (!_foldersCache.TryGetValue(factFxFls.Key, out var folderId))
                                continue;

                            foreach (var item in factFxFls.Value)
                            {
                                rowsAffected += cmdDelFile.ExecuteNonQuery(folderId, item.FileName);
                            }
                        }
                        transaction.Commit();
                    }
                });

                return rowsAffected;
            }

            /// <summary>
            /// Deletes the files directly inside each folder, not those in subfolders. On Windows,
            /// "C:\Data" is normalized to "c:\data\" to match stored folder paths before the folder
            /// id is looked up.
            /// </summary>
            public int DeleteFilesInsideFolders(IReadOnlyCollection<string> folders, bool ignoreDeletedByPolicies)
            {
                Guard.AgainstNull(folders, nameof(folders));
                folders = folders.Select(item => FixNetPath(FixPathDelimiter(item.ToLowerInvariant()))).ToArray();
                var rowsAffected = 0;

                _execWithLock(connection =>
                {
                    CacheFolders(folders, connection);

                    using (var transaction = connection.BeginTransaction())
                    using (var cmdDelFile = connection.CreateCommand())
                    {
                        cmdDelFile.CommandText = "DELETE FROM ProtectedFiles WHERE folderId = ?";
                        if (ignoreDeletedByPolicies)
                            cmdDelFile.CommandText += " AND deleteDate IS NULL AND notificationDeletedSentOn IS NULL AND notificationUnchangedSentOn IS NULL";

                        foreach (var folder in folders)
                        {
                            if (!_foldersCache.TryGetValue(folder, out var folderId))
                                continue;

                            rowsAffected += cmdDelFile.ExecuteNonQuery(folderId);
                        }
                        transaction.Commit();
                    }
                });

                return rowsAffected;
            }

            /// <summary>
            /// Deletes the files in each folder and in every folder beneath it. Each path is
            /// lowercased, given a trailing separator, and used as a LIKE prefix ending in "%", so
            /// "c:\data\" also matches "c:\data\sub\".
            /// </summary>
            public int DeleteFilesInsideFoldersRecursive(IReadOnlyCollection<string> folders)
            {
                Guard.AgainstNull(folders, nameof(folders));
                var rowsAffected = 0;

                _execWithLock(connection =>
                {
                    using (var transaction = connection.BeginTransaction())
                    using (var cmdDelFiles = connection.CreateCommand())
                    {
                        cmdDelFiles.CommandText = @"
DELETE FROM ProtectedFiles 
WHERE folderId IN (
    SELECT id FROM ProtectedFolders fld
    WHERE fld.folderPath LIKE ?);";

                        foreach (var folder in folders.Select(item => FixNetPath(FixPathDelimiter(item.ToLowerInvariant()))))
                            rowsAffected += cmdDelFiles.ExecuteNonQuery(folder + "%");

                        transaction.Commit();
                    }
                });

                return rowsAffected;
            }

            /// <summary>
            /// Runs on a fresh locked connection. It empties the folder cache and passes
            /// CleanEmptyFolders as the callback to VacuumIfNeed.
            /// </summary>
            public void Dispose()
            {
                _execWithLock(connection =>
                {
                    _foldersCache.Clear();
                    connection.VacuumIfNeed(() => CleanEmptyFolders(connection));
                });
            }

            /// <summary>
            /// Processes both stacks longest path first within one transaction. Deletes run
            /// immediately, while skipped rows are first copied into temporary tables and then
            /// written back after all deletes. A skip nested under a delete (longer path) is copied
            /// before the enclosing delete runs, and so it survives. A delete nested under a skip
            /// runs first, so the skip copies only what remains.
            /// </summary>
            private int DeleteImpl(Stack<string> toDelete, Stack<string> toSkip)
            {
                var rowsAffected = 0;
                _execWithLock(connection =>
                {
                    using (var transaction = connection.BeginTransaction())
                    {
                        var hasToSkip = toSkip.Any();
                        // Temporary tables are created only when there is something to skip. They
                        // are filled inside the loop and dropped at the end of this same
                        // transaction.
                        if (hasToSkip)
                            connection.ExecuteNonQuery(DbSchemaProtect.NewProtectedTablesSql("ProtectedFolders_tmp", "ProtectedFiles_tmp"));

                        using (var cmdDelFiles = connection.CreateCommand())
                        using (var cmdDelFile = connection.CreateCommand())
                        using (var cmdSkipMarkedFolders = connection.CreateCommand())
                        using (var cmdSkipMarkedFiles = connection.CreateCommand())
                        using (var cmdSkipFolder = connection.CreateCommand())
                        using (var cmdSkipFile = connection.CreateCommand())
                        {
                            cmdDelFiles.CommandText = @"
DELETE FROM ProtectedFiles 
WHERE folderId IN (
    SELECT id FROM ProtectedFolders fld
    WHERE fld.folderPath LIKE ?);";

                            cmdDelFile.CommandText = @"
DELETE FROM ProtectedFiles
WHERE folderId IN (
    SELECT id FROM ProtectedFolders fld
    WHERE fld.folderPath = ?)
AND fileName = ?;";

                            cmdSkipMarkedFolders.CommandText = @"
INSERT OR REPLACE INTO ProtectedFolders_tmp (id, folderPath)
    SELECT id, folderPath FROM ProtectedFolders
    WHERE folderPath LIKE ?;";

                            cmdSkipMarkedFiles.CommandText = @"
INSERT OR REPLACE INTO ProtectedFiles_tmp 
(folderId, fileName, modifyDate, fileSize, sha256hash, backupDate, deleteDate, notificationDeletedSentOn, notificationMoveToCloudSentOn, notificationUnchangedSentOn)
    SELECT folderId, fileName, modifyDate, fileSize, sha256hash, backupDate, deleteDate, notificationDeletedSentOn, notificationMoveToCloudSentOn, notificationUnchangedSentOn 
    FROM ProtectedFolders fld
    JOIN ProtectedFiles fls
    ON fls.folderId = fld.id
    WHERE folderPath LIKE ?;";

                            cmdSkipFolder.CommandText = @"
INSERT OR REPLACE INTO ProtectedFolders_tmp (id, folderPath)
    SELECT id, folderPath FROM ProtectedFolders
    WHERE folderPath = ?;";

                            cmdSkipFile.CommandText = @"
INSERT OR REPLACE INTO ProtectedFiles_tmp 
(folderId, fileName, modifyDate, fileSize, sha256hash, backupDate, deleteDate, notificationDeletedSentOn, notificationMoveToCloudSentOn, notificationUnchangedSentOn)
    SELECT folderId, fileName, modifyDate, fileSize, sha256hash, backupDate, deleteDate, notificationDeletedSentOn, notificationMoveToCloudSentOn, notificationUnchangedSentOn 
    FROM ProtectedFolders fld
    JOIN ProtectedFiles fls
    ON fls.folderId = fld.id    
    WHERE folderPath = ? AND 
          fls.fileName = ?;";

                            var maxDeleteLen = 0;
                            var maxSkipLen = 0;

                            // Example with delete "c:\data" and skip "c:\data\keep": the skip is
                            // longer, so rows under "c:\data\keep\" are copied first. The delete
                            // then removes everything under "c:\data\", and the restore step puts
                            // the "keep" rows back.
                            while (toDelete.Any() || toSkip.Any())
                            {
                                // hasToSkip is fixed before the loop. Without skips, the lengths
                                // are never computed and every iteration takes the delete branch.
                                if (hasToSkip)
                                {
                                    // The stacks pop longest first, so Max equals the top item's
                                    // length. An empty stack counts as 0, which lets the other
                                    // stack win until both are empty.
                                    maxDeleteLen = toDelete.Count == 0 ? 0 : toDelete.Max(s => s.Length);
                                    maxSkipLen = toSkip.Count == 0 ? 0 : toSkip.Max(s => s.Length);
                                }

                                // Ties go to the delete branch. A skip therefore only runs first
                                // when its path is strictly longer than the longest remaining
                                // delete.
                                if (!hasToSkip || maxDeleteLen >= maxSkipLen)
                                {
                                    var pathToDel = FixNetPath(toDelete.Pop().ToLowerInvariant());

                                    var fileAndFolder = new FileAndFolder(pathToDel, true);

                                    // Treats the path as a folder and deletes files in it and in
                                    // all folders below it. If the path can also be a file, that
                                    // single file row is deleted too. Example: "c:\data\a.txt"
                                    // removes folders under "c:\data\a.txt\" and the file "a.txt"
                                    // in its parent folder.
                                    rowsAffected += cmdDelFiles.ExecuteNonQuery(FixPathDelimiter(pathToDel) + "%");
                                    if (fileAndFolder.CanBeAFile)
                                        rowsAffected += cmdDelFile.ExecuteNonQuery(fileAndFolder.FolderPath, fileAndFolder.FileName);
                                    continue;
                                }

                                var pathToSkip = FixNetPath(toSkip.Pop().ToLowerInvariant());

                                var fileAndFolderSkip = new FileAndFolder(pathToSkip, true);

                                var path = FixPathDelimiter(pathToSkip) + "%";
                                // The returned count also includes rows copied into the temporary
                                // tables here, not only deleted rows. The copy-back below is not
                                // counted.
                                rowsAffected += cmdSkipMarkedFolders.ExecuteNonQuery(path);
                                rowsAffected += cmdSkipMarkedFiles.ExecuteNonQuery(path);

                                if (fileAndFolderSkip.CanBeAFile)
                                {
                                    // The folder row for a skipped single file is copied only when
                                    // the file itself was found, so the file's folder id still
                                    // exists after the restore.
                                    var rowCount = cmdSkipFile.ExecuteNonQuery(fileAndFolderSkip.FolderPath, fileAndFolderSkip.FileName);
                                    if (rowCount > 0)
                                    {
                                        rowsAffected += rowCount;
                                        rowsAffected += cmdSkipFolder.ExecuteNonQuery(fileAndFolderSkip.FolderPath);
                                    }
                                }
                            }

                            // Writes the preserved folders and files back with INSERT OR REPLACE,
                            // so rows that were deleted reappear with their original ids and
                            // values. The temporary tables are then dropped.
                            if (hasToSkip)
                            {
                                using (var cmdCpySkipFolders = connection.CreateCommand())
                                {
                                    cmdCpySkipFolders.CommandText = @"
INSERT OR REPLACE INTO ProtectedFolders (id, folderPath)
    SELECT id, folderPath
    FROM ProtectedFolders_tmp;";
                                    cmdCpySkipFolders.ExecuteNonQuery();

                                    cmdCpySkipFolders.CommandText = @"
INSERT OR REPLACE INTO ProtectedFiles 
(folderId, fileName, modifyDate, fileSize, sha256hash, backupDate, deleteDate, notificationDeletedSentOn, notificationMoveToCloudSentOn, notificationUnchangedSentOn) 
    SELECT folderId, fileName, modifyDate, fileSize, sha256hash, backupDate, deleteDate, notificationDeletedSentOn, notificationMoveToCloudSentOn, notificationUnchangedSentOn
    FROM ProtectedFiles_tmp;";
                                    cmdCpySkipFolders.ExecuteNonQuery();

                                    cmdCpySkipFolders.CommandText = @"
DROP TABLE ProtectedFolders_tmp;";
                                    cmdCpySkipFolders.ExecuteNonQuery();

                                    cmdCpySkipFolders.CommandText = @"
DROP TABLE ProtectedFiles_tmp;";
                                    cmdCpySkipFolders.ExecuteNonQuery();
                                }
                            }
                        }

                        // Covers the whole operation, including temporary table creation and the
                        // restore. If anything throws before this point, the transaction is
                        // disposed uncommitted.
                        transaction.Commit();
                    }
                });
                return rowsAffected;
            }

            /// <summary>
            /// A path with no volume separator (':' on Windows) is treated as a network path.
            /// Leading backslashes are trimmed and exactly two are prefixed, so "server\share\x"
            /// and "\\\server\share\x" both become "\\server\share\x". Any path containing the
            /// separator is returned unchanged.
            /// </summary>
            private string FixNetPath(string path)
            {
                if (!path.Contains(System.IO.Path.VolumeSeparatorChar))
                    return @"\\" + path.TrimStart('\\');
                return path;
            }

            /// <summary>
            /// Guarantees a trailing separator: "c:\data" becomes "c:\data\" and "c:\data\" is
            /// unchanged. An empty string makes Last() throw InvalidOperationException.
            /// </summary>
            private string FixPathDelimiter(string folderPath)
            {
                if (folderPath.Last() != PathDelimiter)
                    return folderPath + PathDelimiter.ToString();
                return folderPath;
            }

            /// <summary>
            /// Queries only folders not already cached, compared case-insensitively, and caches the
            /// ids it finds. A folder with no row is left out, so it is queried again on a later
            /// call.
            /// </summary>
            private void CacheFolders(IReadOnlyCollection<string> folders, IDbConnection connection)
            {
                Guard.AgainstNull(folders, nameof(folders));

                using (var cmdGetFolderId = connection.CreateCommand())
                {
                    cmdGetFolderId.CommandText = "SELECT id FROM ProtectedFolders WHERE folderPath = ?;";

                    foreach (var folderPath in folders.Except(_foldersCache.Keys, StringComparer.InvariantCultureIgnoreCase))
                    {
                        var wasFound = cmdGetFolderId.ExecuteScalar(folderPath);
                        if (wasFound != null)
                            _foldersCache.Add(folderPath, DatabaseRow.CastTo<long>(wasFound));
                    }
                }
            }

            /// <summary>
            /// Deletes every folder row that no file row references. It runs from Dispose after the
            /// file deletions have been made.
            /// </summary>
            private void CleanEmptyFolders(IDbConnection connection)
            {
                using (var cmdClean = connection.CreateCommand())
                {
                    cmdClean.CommandText = @"
DELETE FROM ProtectedFolders
WHERE NOT EXISTS (SELECT * 
                  FROM ProtectedFiles
                  WHERE folderId = id
                  LIMIT 1);";
                    cmdClean.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Opens a new connection under SyncObj, runs the action, and disposes the connection when
        /// the action returns or throws. All calls, on any instance, are serialized by the static
        /// lock.
        /// </summary>
        public void ExecWithLock(Action<IDbConnection> action)
        {
            Guard.AgainstNull(action, nameof(action));
            lock (SyncObj)
            {
                using var conn = _db.NewConnection();
                conn.Open();
                action(conn);
            }
        }

        /// <summary>
        /// Same as the void overload, but returns the function's result after the connection has
        /// been disposed.
        /// </summary>
        public T ExecWithLock<T>(Func<IDbConnection, T> func)
        {
            Guard.AgainstNull(func, nameof(func));
            lock (SyncObj)
            {
                using var conn = _db.NewConnection();
                conn.Open();
                return func(conn);
            }
        }
        #endregion

        /// <summary>
        /// Counts all file rows across every folder, under the lock.
        /// </summary>
        public long GetFilesCount()
            => ExecWithLock(connection =>
            {
                using var cmd = connection.CreateCommand("SELECT COUNT(*) FilesCount FROM ProtectedFiles;");
                return _db.ExecuteOne(cmd).As<long>("FilesCount");
            });

        #region Bulk methods
        /// <summary>
        /// Takes the lock, writes through a fresh writer and commits on dispose. If writer.Write
        /// throws, the writer is marked failed and its Dispose skips the commit.
        /// </summary>
        public void Write(IReadOnlyCollection<IProtectRecord> records)
        {
            if (records == null)
                throw new ArgumentNullException(nameof(records));

            lock (SyncObj)
            {
                using (var writer = OpenWriter())
                {
                    writer.Write(records);
                }
            }
        }

        /// <summary>
        /// Reads the first Config row. When the table is empty, a new CloudDeletedFileInfo with
        /// default values is returned.
        /// </summary>
        public CloudDeletedFileInfo LoadProtectedDbConfig()
        {
            lock (SyncObj)
            {
                var result = new CloudDeletedFileInfo();
                
                using (var conn = _db.NewConnection())
                {
                    conn.Open();
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT cloudDeletedLastDate, cloudDeletedLastId FROM Config LIMIT 1";
                        var row = _db.ExecuteOne(cmd);
                        if (row != null)
                        {
                            result.CloudDeletedLastDate = row.As<DateTime>("cloudDeletedLastDate");
                            result.CloudDeletedLastId = row.As<long>("cloudDeletedLastId");
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Replaces the whole Config table with a single row in one transaction: the delete and the
        /// insert run as one command text with named parameters.
        /// </summary>
        public void StoreProtectedDbConfig(CloudDeletedFileInfo config)
        {
            lock (SyncObj)
            {
                using (var conn = _db.NewConnection())
                {
                    conn.Open();
                    using (var transaction = conn.BeginTransaction())
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = @"
DELETE FROM Config;
INSERT INTO Config (cloudDeletedLastDate, cloudDeletedLastId) VALUES (@cloudDeletedLastDate, @cloudDeletedLastId)";

                        _db.AddParameterWithName(cmd, "@cloudDeletedLastDate", config.CloudDeletedLastDate);
                        _db.AddParameterWithName(cmd, "@cloudDeletedLastId", config.CloudDeletedLastId);

                        cmd.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
            }
        }
        #endregion

        #region Fingerprint Reader/Writer

        /// <summary>
        /// The fingerprint reader opens a connection and prepares four commands in its constructor,
        /// so it must be disposed.
        /// </summary>
        public IFingerprintReader OpenFingerprintReader()
            => new FingerprintReader(_db);

        public IFingerprintWriter OpenFingerprintWriter()
            => new FingerprintWriter(_db);

        /// <summary>
        /// Same pattern as the record bulk Write: lock, write through a new fingerprint writer,
        /// commit on dispose unless the write threw.
        /// </summary>
        public void Write(IReadOnlyCollection<Fingerprint> fingerprints)
        {
            if (fingerprints == null)
                throw new ArgumentNullException(nameof(fingerprints));

            lock (SyncObj)
            {
                using (var writer = OpenFingerprintWriter())
                {
                    writer.Write(fingerprints);
                }
            }
        }

        /// <summary>
        /// Reads fingerprints and retention data through prepared commands on one open connection.
        /// ReadWithCache also keeps a folder-level cache that lasts until Dispose.
        /// </summary>
        private class FingerprintReader : Logged, IFingerprintReader
        {
            private readonly IDbCommand _cmdByPath;
            private readonly IDbCommand _cmdRead;
            private readonly IDbCommand _cmdReadDataByPath;
            private readonly IDbCommand _cmdReadByFolder;
            private readonly IDbConnection _connection;
            private readonly IDatabase _database;
            /// <summary>
            /// Per-reader cache of folder contents, filled on the first ReadWithCache call for each
            /// folder.
            /// </summary>
            private readonly FolderCache _folderCache = new FolderCache();

            public FingerprintReader(IDatabase database)
            {
                _database = database;
                _connection = database.NewConnection();
                _connection.Open();
                _cmdByPath = _connection.CreateCommand();
                _cmdByPath.CommandText = @"
SELECT modifyDate, fileSize, sha256hash, backupDate 
FROM ProtectedFolders fld
JOIN ProtectedFiles fls
ON fld.id = fls.folderId
WHERE folderPath = ? AND fileName = ?;";
                _cmdByPath.Prepare();

                _cmdReadByFolder = _connection.CreateCommand();
                _cmdReadByFolder.CommandText = @"
SELECT fileName, modifyDate, fileSize, sha256hash, backupDate
FROM ProtectedFolders fld
JOIN ProtectedFiles fls
ON fld.id = fls.folderId
WHERE folderPath = ?;";
                _cmdReadByFolder.Prepare();

                _cmdRead = _connection.CreateCommand();
                _cmdRead.CommandText = @"
SELECT fld.FolderPath, fls.FileName, backupDate, fls.modifyDate, deleteDate, notificationDeletedSentOn, notificationMoveToCloudSentOn, notificationUnchangedSentOn 
FROM ProtectedFolders fld
JOIN ProtectedFiles fls
ON fld.id = fls.folderId";
                _cmdRead.Prepare();

                _cmdReadDataByPath = _connection.CreateCommand();
                // Reuses _cmdRead's column list and appends a path filter. Both commands return
                // the same columns, so CreateRetentionPolicyFingerprintData can map either.
                _cmdReadDataByPath.CommandText = _cmdRead.CommandText + @"
WHERE folderPath = ? AND fileName = ?;";
                _cmdReadDataByPath.Prepare();
            }


            /// <summary>
            /// Queries the database on every call. A path with no stored row returns null.
            /// </summary>
            public Fingerprint Read(DataUnit unit)
            {
                Guard.AgainstNull(unit, nameof(unit));
                var protectPath = unit.ProtectPath();
                var fileAndFolder = new FileAndFolder(protectPath, true);
                var row = _database.ExecuteOne(_cmdByPath, fileAndFolder.FolderPath, fileAndFolder.FileName);
                return row != null ? NewFingerprint(row, unit) : null;
            }

            /// <summary>
            /// The first lookup in a folder loads all of that folder's file rows in one query, and
            /// later lookups in the same folder are answered from memory. A folder with no rows is
            /// cached as empty and is not queried again. Rows written after a folder was loaded are
            /// not seen by this reader.
            /// </summary>
            public Fingerprint ReadWithCache(DataUnit unit)
            {
                Guard.AgainstNull(unit, nameof(unit));
                var protectPath = unit.ProtectPath();
                var fileAndFolder = new FileAndFolder(protectPath, true);
                if (!_folderCache.TryGetFolder(fileAndFolder.FolderPath, out var cacheItems))
                {
                    var fileFingerprints = ReadByFolder(fileAndFolder.FolderPath);
                    _folderCache.Add(fileAndFolder.FolderPath, fileFingerprints);
                    // Read back after Add so cacheItems refers to the stored entry, including any
                    // items it already held.
                    _folderCache.TryGetFolder(fileAndFolder.FolderPath, out cacheItems);
                }
              
                // Cache keys are folder path plus file name and are matched case-insensitively
                // against the full protect path. A hit builds the fingerprint from the cached
                // values. BackupDate is passed from the cache item, which ReadByFolder fills
                // from the stored row.
                if (cacheItems.TryGet(protectPath, out var fingerprint))
                    return new Fingerprint(unit, fingerprint.FileSize, fingerprint.Sha256Hash, fingerprint.ModifyDate, fingerprint.BackupDate);
                return null;
            }

            /// <summary>
            /// Builds cache keys as folderPath plus file name, the same form as the protect path
            /// used for lookups. ToArray runs the query now rather than on later enumeration.
            /// </summary>
            private IReadOnlyCollection<FingerprintCacheItem> ReadByFolder(string folderPath)
            {
                return _database
                    .ExecuteReader(_cmdReadByFolder, folderPath)
                    .Select(row => new FingerprintCacheItem
                    {
                        Path = folderPath + row.As<string>("fileName"),
                        FileSize = row.As<long>("fileSize"),
                        Sha256Hash = row.As<string>("sha256hash"),
                        ModifyDate = row.As<DateTime>("modifyDate"),
                        BackupDate = row.As<DateTime>("backupDate")
                    }).ToArray();
            }

            private class FingerprintCacheItem
            {
                public string Path { get; set; }
                public long FileSize { get; set; }
                
                public string Sha256Hash { get; set; }
                
                public DateTime ModifyDate { get; set; }
                
                public DateTime BackupDate { get; set; }
            }

            /// <summary>
            /// Maps folder paths, case-insensitively, to the file items loaded for each folder. A
            /// stopwatch started at construction stamps each folder entry when it is added.
            /// </summary>
            private class FolderCache
            {
                private readonly Dictionary<string, FolderCacheItems> _foldersCache = new Dictionary<string, FolderCacheItems>(StringComparer.InvariantCultureIgnoreCase);
                private readonly Stopwatch _lastAccessSw = new Stopwatch();

                public FolderCache()
                {
                    _lastAccessSw.Start();
                }

                public bool TryGetFolder(string folderPath, out FolderCacheItems items)
                    => _foldersCache.TryGetValue(folderPath, out items);

                /// <summary>
                /// Adding to a folder that already exists merges the items: an item with the same
                /// path replaces the earlier one.
                /// </summary>
                public void Add(string folderPath, IReadOnlyCollection<FingerprintCacheItem> fingerprints)
                {
                    if (!_foldersCache.TryGetValue(folderPath, out var folderCache))
                    {
                        folderCache = new FolderCacheItems();
                        _foldersCache[folderPath] = folderCache;
                    }
                    foreach (var fingerprint in fingerprints)
                    {
                        folderCache.Add(fingerprint);
                    }
                    folderCache.LastAccessTime = _lastAccessSw.Elapsed;
                }

                public void Clear()
                {
                    foreach (var item in _foldersCache.Values)
                    {
                        item.Clear();
                    }
                    _foldersCache.Clear();
                }

                /// <summary>
                /// Holds one folder's items keyed by full file path, case-insensitively, so a later
                /// item for the same path overwrites the earlier one.
                /// </summary>
                public class FolderCacheItems
                {
                    private readonly Dictionary<string, FingerprintCacheItem> _fingerprints = new Dictionary<string, FingerprintCacheItem>(StringComparer.InvariantCultureIgnoreCase);

                    public TimeSpan LastAccessTime { get; set; }

                    public void Add(FingerprintCacheItem fingerprint)
                    {
                        _fingerprints[fingerprint.Path] = fingerprint;
                    }

                    public bool TryGet(string filePath, out FingerprintCacheItem fingerprint)
                        => _fingerprints.TryGetValue(filePath, out fingerprint);

                    public void Clear()
                    {
                        _fingerprints.Clear();
                    }
                }
            }

            /// <summary>
            /// Returns the retention data for one file, or null when the file has no row.
            /// </summary>
            public RetentionPolicyFingerprintData ReadData(DataUnit unit)
            {
                Guard.AgainstNull(unit, nameof(unit));
                var fileAndFolder = new FileAndFolder(unit.ProtectPath(), true);

                var row = _database.ExecuteOne(_cmdReadDataByPath, fileAndFolder.FolderPath, fileAndFolder.FileName);
                return row != null ? CreateRetentionPolicyFingerprintData(row) : null;
            }

            /// <summary>
            /// Lazy: ReadFiles is an iterator, so the query runs only when the result is
            /// enumerated.
            /// </summary>
            public IEnumerable<RetentionPolicyFingerprintData> ReadAll() => ReadFiles();

            /// <summary>
            /// Reads every row and filters in memory by age since modifyDate, measured against
            /// UtcNow. The bound is inclusive: with days = 30, a file last modified exactly 30 days
            /// ago is returned.
            /// </summary>
            public IEnumerable<RetentionPolicyFingerprintData> ReadFilesOlderThan(int days) => ReadFiles(row =>
            {
                var modifyDate = row.As<DateTime>("modifyDate");
                return DateTime.UtcNow - modifyDate >= TimeSpan.FromDays(days);
            });

            /// <summary>
            /// Both bounds are inclusive: olderThan is the minimum age and youngerThan the maximum.
            /// With (7, 30), a file 10 days old is returned, but files 3 or 40 days old are not. If
            /// olderThan is greater than youngerThan, nothing matches.
            /// </summary>
            public IEnumerable<RetentionPolicyFingerprintData> ReadFilesBetween(int olderThan, int youngerThan) => ReadFiles(row =>
            {
                var modifyDate = row.As<DateTime>("modifyDate");
                var diff = DateTime.UtcNow - modifyDate;
                return TimeSpan.FromDays(olderThan) <= diff && diff <= TimeSpan.FromDays(youngerThan);
            });

            public void Dispose()
            {
                _cmdByPath.Dispose();
                _cmdRead.Dispose();
                _cmdReadDataByPath.Dispose();
                _connection.Dispose();
                _folderCache.Clear();
            }

            private static Fingerprint NewFingerprint(DatabaseRow row, DataUnit unit)
            {
                return new Fingerprint(
                    unit,
                    row.As<long>("fileSize"),
                    row.As<string>("sha256hash"),
                    row.As<DateTime>("modifyDate"),
                    row.As<DateTime>("backupDate"));
            }

            /// <summary>
            /// Streams the rows of the unfiltered join. A null filter keeps every row.
            /// </summary>
            private IEnumerable<RetentionPolicyFingerprintData> ReadFiles(Func<DatabaseRow, bool> filter = null)
            {
                var rows = _database.ExecuteReader(_cmdRead);

                foreach (var row in rows)
                {
                    if (filter == null || filter(row))
                        yield return CreateRetentionPolicyFingerprintData(row);
                }
            }

            /// <summary>
            /// The full path is rebuilt from folder path plus file name. The dates are read as
            /// nullable, so NULL columns are passed on as null.
            /// </summary>
            private static RetentionPolicyFingerprintData CreateRetentionPolicyFingerprintData(DatabaseRow row)
            {
                var path = row.As<string>("folderPath") + row.As<string>("fileName");
                var backupDate = row.As<DateTime?>("backupDate");
                var deleteDate = row.As<DateTime?>("deleteDate");
                var notificationDeletedSentOn = row.As<DateTime?>("notificationDeletedSentOn");
                var notificationMoveToCloudSentOn = row.As<DateTime?>("notificationMoveToCloudSentOn");
                var notificationUnchangedSentOn = row.As<DateTime?>("notificationUnchangedSentOn");

                return new RetentionPolicyFingerprintData(path, backupDate, deleteDate, notificationDeletedSentOn,
                    notificationMoveToCloudSentOn, notificationUnchangedSentOn);
            }
        }

        /// <summary>
        /// Same transaction-per-lifetime pattern as ProtectRepositoryWriter, but it writes only the
        /// fingerprint columns and keeps folder paths in their given case when grouping.
        /// </summary>
        private class FingerprintWriter : IFingerprintWriter
        {
            private readonly IDbConnection _connection;
            private readonly IDatabase _database;
            private readonly IDbTransaction _transaction;
            private bool _isFailed;

            public FingerprintWriter([NotNull] IDatabase database)
            {
                _database = database;
                _connection = database.NewConnection();
                _connection.Open();
                _transaction = _connection.BeginTransaction();
            }

            public void Write(IReadOnlyCollection<Fingerprint> fingerprints)
            {
                try
                {
                    Guard.AgainstNull(fingerprints, nameof(fingerprints));

                    // Grouping here is case-sensitive with no lowercasing, unlike
                    // ProtectRepositoryWriter, so folder keys are stored as
                    // FileAndFolderFingerprint gives them.
                    var recordsByFolder = fingerprints
                        .Select(item => new FileAndFolderFingerprint(item))
                        .GroupBy(item => item.FolderPath)
                        .ToDictionary(item => item.Key, records => records.ToArray());

                    var folders = recordsByFolder.Keys;
                    var foldersId = new Dictionary<string, long>();
                    // Same id allocation as the record writer: each new folder gets the value from
                    // GetRowID plus one per folder inserted so far.
                    var nextFolderId = _database.GetRowID<long>("ProtectedFolders");
                    using (var cmdReadFolderId = _connection.CreateCommand())
                    using (var cmdSetFolder = _connection.CreateCommand())
                    {
                        cmdReadFolderId.CommandText = @"
SELECT id FROM ProtectedFolders WHERE folderPath = ? LIMIT 1;";
                        cmdSetFolder.CommandText = @"
INSERT INTO ProtectedFolders (id, folderPath) VALUES (?, ?);";
                        foreach (var folder in folders)
                        {
                            var row = _database.ExecuteOne(cmdReadFolderId, folder);
                            if (row == null)
                            {
                                nextFolderId++;
                                _database.ExecuteNonQuery(cmdSetFolder, nextFolderId, folder);
                                foldersId.Add(folder, nextFolderId);
                            }
                            else
                                foldersId.Add(folder, (long)row["id"]);
                        }
                    }
                    using (var cmd = _connection.CreateCommand())
                    {
                        // Only six columns are listed. Because REPLACE removes a conflicting row
                        // before inserting, the delete and notification dates are not carried over
                        // from a replaced row.
                        cmd.CommandText = @"
INSERT OR REPLACE INTO ProtectedFiles 
(folderId, fileName, modifyDate, fileSize, sha256hash, backupDate) 
VALUES 
(?, ?, ?, ?, ?, ?);";
                        foreach (var item in recordsByFolder)
                        {
                            var folderId = foldersId[item.Key];
                            foreach (var record in item.Value)
                                _database.ExecuteNonQuery(cmd,
                                    folderId,
                                    record.FileName,
                                    record.Fingerprint.ModifyDateUtc,
                                    record.Fingerprint.FileSize,
                                    record.Fingerprint.Hash,
                                    record.Fingerprint.BackupDateUtc == default
                                        ? null
                                        : (DateTime?) record.Fingerprint.BackupDateUtc);
                        }
                    }
                }
                catch (Exception)
                {
                    _isFailed = true;
                    throw;
                }
            }

            /// <summary>
            /// Commits unless Write threw, then releases the transaction and the connection.
            /// </summary>
            public void Dispose()
            {
                if (!_isFailed)
                    _transaction.Commit();
                _transaction.Dispose();
                _connection.Dispose();
            }
        }

        #endregion
    }
}
