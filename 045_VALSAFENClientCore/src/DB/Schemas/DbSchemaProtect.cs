/*
 * Defines the SQLite schema of the protect database and migrates its older layout, in which
 * ProtectedFiles held one full filePath per row, to a ProtectedFolders table plus files keyed by
 * folder id and file name. ConvertProtectedData returns early when the fileName column already
 * exists, otherwise it rebuilds the folder table, copies every old row into a temporary files
 * table in one transaction, and swaps that table in for the old one. Afterwards it runs schema
 * generation and a conditional vacuum on the same connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using Operations;
using Operations.Logger;
using Operations.Logger;
#pragma warning disable CS1591

namespace VALSAFEN.Client.Core.DB.Schemas
{
    public class DbSchemaProtect : DbSchema
    {
        /// <summary>
        /// All statements use IF NOT EXISTS, so running this over an already converted database
        /// keeps existing tables and only adds the missing index and Config table.
        /// </summary>
        protected override string Sql => NewProtectedTablesSql() +
            IndexesSql +
            @"
CREATE TABLE IF NOT EXISTS Config(cloudDeletedLastDate TIMESTAMP NOT NULL, cloudDeletedLastId INTEGER NOT NULL); ";



        public static string IndexesSql => @";
CREATE UNIQUE INDEX IF NOT EXISTS protectedFolder_folderPath ON ProtectedFolders(folderPath);";

        /// <summary>
        /// Table names are parameters so the migration can build the files table under a temporary
        /// name; COLLATE NOCASE makes folder paths and file names compare case-insensitively,
        /// matching the comparers used during conversion.
        /// </summary>
        public static string NewProtectedTablesSql(string folderTableName = "ProtectedFolders", string filesTableName = "ProtectedFiles")
        {
            Guard.AgainstNullOrEmpty(filesTableName, nameof(filesTableName));
            Guard.AgainstNullOrEmpty(folderTableName, nameof(folderTableName));

            return $@"
CREATE TABLE IF NOT EXISTS {folderTableName} (
    id                            INTEGER NOT NULL PRIMARY KEY,
    folderPath                    NVARCHAR(500) COLLATE NOCASE NOT NULL);" +
    $@"
CREATE TABLE IF NOT EXISTS {filesTableName} (
    folderId                      INTEGER NOT NULL,
    fileName                      NVARCHAR(300) COLLATE NOCASE NOT NULL,
    modifyDate                    TIMESTAMP NULL,
    fileSize                      UNSIGNED BIG INT NULL DEFAULT 0,
    sha256hash                    VARCHAR(64) COLLATE NOCASE NULL,
    backupDate                    TIMESTAMP NULL,
    deleteDate                    TIMESTAMP NULL,
    notificationDeletedSentOn     TIMESTAMP NULL,
    notificationMoveToCloudSentOn TIMESTAMP NULL,
    notificationUnchangedSentOn   TIMESTAMP NULL,
    PRIMARY KEY (folderId, fileName));";
        }

        public void ConvertProtectedData(IDatabase protectDb, ILog log)
        {
            using (var op = this.Operation())
            {
                // Built with a one-second interval to limit how often progress is logged during
                // long conversions.
                var throttler = new ExecutionThrottler(TimeSpan.FromSeconds(1));
                Guard.AgainstNull(protectDb, nameof(protectDb));
                Guard.AgainstNull(log, nameof(log));

                // A fileName column means the split layout is already in place, which is also the
                // case for a database created with the current schema.
                if (IsFilePathColumnSplitted(protectDb))
                    return;

                // Case-insensitive comparers mirror the NOCASE columns, so paths differing only in
                // case map to one folder and one file key instead of violating the primary key.
                var folders = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                var inserted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var duplicates = new List<string>();
                int id = 1;

                using (var conn = protectDb.NewConnection())
                {
                    conn.Open();

                    op.Info("Preparing DB structure...");
                    using (var cm = conn.CreateCommand())
                    {
                        // Any ProtectedFolders table is dropped before conversion, so folder ids
                        // are reassigned from 1 each time this runs.
                        cm.CommandText = @"
DROP TABLE IF EXISTS ProtectedFilesTmp;
DROP TABLE IF EXISTS ProtectedFolders;";
                        cm.ExecuteNonQuery();

                        cm.CommandText = NewProtectedTablesSql("ProtectedFolders", "ProtectedFilesTmp");
                        cm.ExecuteNonQuery();
                    }

                    op.Info("Starting convertation...");
                    using (var tx = conn.BeginTransaction())
                    {
                        long rowsCount;
                        using (var command = conn.CreateCommand())
                        {
                            command.CommandText = "SELECT COUNT(*) FROM ProtectedFiles;";
                            rowsCount = (long) command.ExecuteScalar();
                        } // end using

                        using (var select = conn.CreateCommand())
                        using (var insertFolder = conn.CreateCommand())
                        using (var insertFile = conn.CreateCommand())
                        {
                            // Sorting by backupDate descending within each path puts the newest
                            // row first, so it is the one kept when a path repeats.
                            select.CommandText = @"
SELECT filePath, modifyDate, fileSize, sha256hash, backupDate, deleteDate, notificationDeletedSentOn, notificationMoveToCloudSentOn, notificationUnchangedSentOn
FROM ProtectedFiles
ORDER BY filePath, backupDate DESC;";

                            insertFolder.CommandText = @"
INSERT INTO ProtectedFolders (id, folderPath)
VALUES (?, ?)";

                            insertFile.CommandText = @"
INSERT INTO ProtectedFilesTmp
    (folderId, fileName, modifyDate, fileSize, sha256hash, backupDate, deleteDate, notificationDeletedSentOn, notificationMoveToCloudSentOn, notificationUnchangedSentOn)
VALUES
    (?, ?, ?, ?, ?, ?, ?, ?, ?, ?); ";

                            int rowsAffected = 0;
                            using (var reader = select.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var item = new FileAndFolder(reader["filePath"].ToString(), true);

                                    // Add folder
                                    if (folders.TryGetValue(item.FolderPath, out int folderId))
                                    {
                                        // The key joins folder id and file name, e.g.
                                        // "3|report.docx"; a key already seen marks a later, older
                                        // duplicate, which is counted and skipped.
                                        var iii = folderId + "|" + item.FileName;
                                        if (inserted.Contains(iii))
                                        {
                                            duplicates.Add(item.FolderPath + item.FileName);
                                            throttler.Execute(() =>
                                            {
                                                op.Info("Converted {0} of {1}; Folders count: {2}; Duplicates: {3}",
                                                    rowsAffected,
                                                    rowsCount,
                                                    folders.Count,
                                                    duplicates.Count);
                                            }, false);
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // Ids follow the order in which folders first appear in
                                        // the sorted rows: the first folder seen gets 1, the next
                                        // new one 2.
                                        folderId = id++;
                                        folders.Add(item.FolderPath, folderId);
                                        protectDb.ExecuteNonQuery(insertFolder, folderId, item.FolderPath);
                                    }

                                    var ii = folderId + "|" + item.FileName;
                                    inserted.Add(ii);

                                    // Add file
                                    var values = new object[] { folderId, item.FileName, reader["modifyDate"],
                                        reader["fileSize"], reader["sha256hash"], reader["backupDate"],
                                        reader["deleteDate"], reader["notificationDeletedSentOn"],
                                        reader["notificationMoveToCloudSentOn"], reader["notificationUnchangedSentOn"] };
                                    // rowsAffected counts inserted file rows, so the progress
                                    // message can be compared against the original row count minus
                                    // duplicates.
                                    rowsAffected += protectDb.ExecuteNonQuery(insertFile, values);

                                    throttler.Execute(() =>
                                    {
                                        op.Info("Converted {0} of {1}; Folders count: {2}; Duplicates: {3}",
                                            rowsAffected,
                                            rowsCount,
                                            folders.Count,
                                            duplicates.Count);
                                    }, false);
                                } // end while
                            } // end using
                        } // end using 
                        
                        op.Info("Replacing old ProtectedFiles table...");
                        using (var cm = conn.CreateCommand())
                        {
                            // The old table is dropped and the temporary one renamed inside the
                            // same transaction, so a failure before commit leaves the original
                            // ProtectedFiles in place.
                            cm.CommandText = @"
DROP TABLE ProtectedFiles;
ALTER TABLE ProtectedFilesTmp RENAME TO ProtectedFiles;";
                            cm.ExecuteNonQuery();
                        } // end using

                        op.Info("Commiting transaction...");
                        tx.Commit();
                    } // end using

                    op.Info("Generating full DB schema...");
                    // Runs after commit, once ProtectedFiles has its new layout, so the statements
                    // in Sql add the index and Config table around the converted data.
                    Generate(protectDb, new Version(7, 2, 0));
                    op.Info("Vacuuming (if needed)...");
                    conn.VacuumIfNeed();
                    conn.Close();
                } // end conn
            } // end using
        }
        public bool IsFilePathColumnSplitted(IDatabase database)
        {
            Guard.AgainstNull(database, nameof(database));
            // Presence of fileName is the sole test for whether conversion has already happened.
            return database.ColumnExists("ProtectedFiles", "fileName");
        }
    }
}
