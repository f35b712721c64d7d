/*
 * Upgrades the storage database to 5.2.2. It deletes a "lastvolumes" file from the common data
 * folder, and only when the stored database version is below 5.2.2 does it create the SvHashes
 * table, fill it from SVFile rows, write a marker file per SvHashes row and record 5.2.2 as the
 * database version. UpgradeSchema must run before UpgradeData, because UpgradeData reads the rows
 * that UpgradeSchema inserted. Each step reads through StorageDb and writes through its own new
 * connection, so no connection is shared between them.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Linq;
using System.ServiceProcess;

using VALSAFEN.Client.Core.DB;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    class UpgradeScriptTo_5_2_2 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_2_2(UpgradeCommandLine options) : base(options)
        {
        }

        protected override Version Version
        {
            get { return new Version(5, 2, 2); }
        }

        protected override void RunImpl()
        {
            // Runs on every pass, whatever the database version. File.Delete does nothing when the
            // file is absent, but the folder itself must exist.
            File.Delete(Path.Combine(CommonApplicationDataFolder, "lastvolumes"));

            // The version row is written only after both steps, so a database already at 5.2.2 or
            // later skips the whole block, and a run that stops earlier still reports the older
            // version next time.
            if (StorageDbVersion() < Version)
            {
                Program.Log.Debug("Adding table 'SvHashes'");
                UpgradeSchema();

                Program.Log.Debug("Calculation hashes for old svfile-keys");
                UpgradeData();

                Program.Log.Debug("Updating db-version");
                StorageDb.ExecuteNonQuery("update DbVersion set Version = ?, UpgradeInProgress = ?", Version.ToString(), false);
            }
        }

        private void UpgradeSchema()
        {
            // Hash is the primary key, so when two paths give the same Hash value, only the first
            // insert below keeps its row and "insert or ignore" drops the rest.
            StorageDb.ExecuteNonQuery(
                @"
CREATE TABLE IF NOT EXISTS [SvHashes](
[Hash] INTEGER,
[Path] TEXT,
[Timestamp] INTEGER,
PRIMARY KEY ([Hash])
);"
                );

            const string Query = "select SourceVersion, SourcePath, SourceTimeStamp from SVFile";

            //Calculate Ids

            long OffSet = -1;
            // OffSet starts at -1 so that the first page reads from 0, then 5000, 10000 and so on.
            // The loop ends on the first page that returns no rows.
            while (true)
            {
                if (OffSet < 0) OffSet = 0;
                else OffSet += 5000;
                var Rows = StorageDb.ExecuteQuery(string.Format(Query + " limit 5000 OFFSET {0}", OffSet));

                if (Rows.Count == 0)
                    break;

                // Each page gets a fresh connection and prepared command, and Commit is called
                // once per page rather than once for the whole table.
                using (var Conn = StorageDb.NewConnection())
                using (var Cmd = Conn.CreateCommand())
                {
                    Cmd.CommandText = @"insert or ignore into SvHashes values (?, ?, ?)";
                    Conn.Open();
                    Cmd.Prepare();
                    using (var Trsn = Conn.BeginTransaction())
                    {
                        foreach (var Row in Rows)
                        {
                            try
                            {
                                var fi = new FileInfo(Row["SourcePath"].ToString());
                                // Only files that still exist and were not written after the
                                // stored SourceTimeStamp get a row. For example, stored 10:00 and
                                // file written 09:59 is inserted with 09:59 as Timestamp, while a
                                // file written 10:05 is skipped.
                                if (fi.Exists)
                                {
                                    var Actual = fi.LastWriteTime;
                                    var LastVolumeTime = Convert.ToDateTime(Row["SourceTimeStamp"]);

                                    if (Actual <= LastVolumeTime)
                                        StorageDb.ExecuteNonQuery(Cmd, Hash(Row["SourcePath"].ToString()), fi.FullName, Actual);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A row that fails, for example on path parsing or timestamp
                                // conversion, is logged and skipped, so the rest of the page is
                                // still processed.
                                Program.Log.Error(ex, "Couldnt update DB Row {0}", Row["SourcePath"]);
                            }
                        }

                        Trsn.Commit();
                    }

                }

                // Logs the page size, not the number of rows that were actually inserted.
                Program.Log.Debug(string.Format("Updated Rows = {0}", Rows.Count));
            }
        }

        /// <summary>
        /// Drops rows with no path. It then writes one marker file per remaining row into the data
        /// folder, named after the hash of the row's Path plus ".hashed".
        /// </summary>
        private void UpgradeData()
        {
            // Removing rows without a path first leaves a path to build a marker name from for
            // each row read below.
            StorageDb.ExecuteNonQuery("DELETE FROM SvHashes WHERE Path IS NULL");

            var Rows = StorageDb.ExecuteQuery("select * from SvHashes");

            using (var Conn = StorageDb.NewConnection())
            using (var Cmd = Conn.CreateCommand())
            {
                Cmd.CommandText = @"UPDATE SvHashes SET Path = ? WHERE Path = ?";
                Conn.Open();
                Cmd.Prepare();
                using (var Trsn = Conn.BeginTransaction())
                {
                    foreach (var Row in Rows)
                    {
                        string path = Row["Path"].ToString();
                        StorageDb.ExecuteNonQuery(Cmd, path, path);

                        // File.Create overwrites a marker that already exists, and disposing it at
                        // once leaves an empty file, so only the name carries information.
                        string markerFile = Path.Combine(CommonApplicationDataFolder, Hash(path) + ".hashed");
                        Program.Log.Debug(string.Format("Creating file {0}", markerFile));
                        using (File.Create(markerFile))
                        {
                        }
                    }

                    Trsn.Commit();
                }
            }
        }
    }
}
