/*
 * Upgrades each Agent_*.db3 file in the common application data folder to the 5.7.2 layout, unless
 * the storage database already reports 5.7.2 or later. For each file it first makes a side copy.
 * Then, in one transaction, it checks the Hash table's exact schema, adds Size and Info columns,
 * records the version and resets Path times, and vacuums afterwards. Next it loads the shares and
 * credentials kept in the storage database and walks the Hash rows page by page. It replaces a
 * stored write time with the file's real one when the gap is a whole number of half-hours within
 * about two days, is under a second, or matches the file's creation time. The three dictionaries
 * at the bottom are per-file state: RunImpl resets them before each file, GetFileInfo fills the
 * root caches, and the finally block closes what is still open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Net;

using VALSAFEN.Client.Core.DB;

using DorbeVex.Common.DB;
using VALSAFEN.Client.Core.Engines.Backup;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    internal class UpgradeScriptTo_5_7_2 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_7_2(UpgradeCommandLine cmdLine) : base(cmdLine)
        {
        }

        /// <summary>
        /// Compared with StorageDbVersion() to decide whether to run, and written into each agent
        /// file's Versioning table.
        /// </summary>
        protected override Version Version => new Version(5, 7, 2);

        protected override void RunImpl()
        {
            // The gate reads the storage database's version, not each agent file's, so either
            // every matching agent file is processed in this run or none is.
            if (StorageDbVersion() >= Version) return;

            // Only the top folder is searched; when nothing matches, the script just logs and
            // ends.
            string[] files = Directory.GetFiles(CommonApplicationDataFolder, @"Agent_*.db3");
            if (files == null || files.Length == 0)
            {
                Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - CommonApplicationDataFolder[{CommonApplicationDataFolder}] - not have files ");
                return;
            }

            foreach (string file in files)
            {
                // Fresh dictionaries per file, so share results cached while processing one agent
                // file are not reused for the next; the previous file's connections were closed in
                // its finally block.
                networkConnections = new Dictionary<string, NetworkConnection>(StringComparer.OrdinalIgnoreCase);
                accessibleRoots = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                failedRoots = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

                Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - agent db3 file [{file}] start ...");
                try
                {
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - create agent db3 file copy for version [{cmdLine.Version}] - file [{file}]...");
                    // The copy is taken before any change, so the unmodified database remains on
                    // disk even if the later steps fail.
                    CreateAgentDbCopy(file);
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - agent db3 file copy created ");

                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - create SqliteDatabaseAdapter adapter for agent db3 file {file} with upgrade and hashes ...");
                    // A separate database object over the agent file; StorageDb is used here only
                    // to read network connections.
                    VALSAFEN.Client.Core.DB.IDatabase database = new VALSAFEN.Client.Core.DB.Database(new SqliteDatabaseAdapter(file)) { Log = Program.Log };
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - SqliteDatabaseAdapter adapter for agent db3 file [{file}] created ");

                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - UpgradeAgentDbAndHashesSql - start  ...");
                    // Throws if the Hash table's schema isn't the expected one; the catch below
                    // logs it and the rest of the work for this file is skipped.
                    UpgradeAgentDbAndHashesSql(database,file);
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - UpgradeAgentDbAndHashesSql - done ");

                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - _GetNetworkConnections_ - start ...");
                    // Connections come from the storage database and are re-read for every agent
                    // file; when two rows share a Root (compared ignoring case), the first one is
                    // kept.
                    foreach (NetworkConnection nc in GetNetworkConnections(StorageDb))
                    {
                        if (!networkConnections.ContainsKey(nc.Root))
                        {
                            networkConnections.Add(nc.Root, nc);
                        }
                    }
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - _GetNetworkConnections_ - done ");

                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - UpgradeAgentHashesUsingFileSystemInfo - hashes for database [{file}] - start ...");
                    // Reached only if the schema step committed; GetFileInfo opens shares from
                    // networkConnections on demand during this pass.
                    UpgradeAgentHashesUsingFileSystemInfo(database);
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - UpgradeAgentHashesUsingFileSystemInfo - hashes for database [{file}] - done "); 
                }
                catch (Exception ex)
                {
                    // A failure is logged and the loop moves on to the next agent file; pages or
                    // transactions already committed for this file stay.
                    Program.Log.Error($"{nameof(UpgradeScriptTo_5_7_2)} - upgrade agent db3 file[{file}] with error [{ex}]");
                }
                finally
                {
                    // Runs even when the upgrade threw, closing each connection that reports
                    // itself open.
                    foreach (NetworkConnection nc in networkConnections.Values)
                    {
                        if (nc.IsOpened)
                        {
                            Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2).ToString()} - nc.Close() - nc.Root=[{nc.Root}]");
                            nc.Close();
                        }
                    }
                }

                Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - agent db3 file [{file}] done");
            }
        }

        /// <summary>
        /// Reads every NetworkConnection row and turns it into a NetworkCredential, decrypting the
        /// stored password with Common.Helper.Decrypt. Any failure, including a single row that
        /// fails to decrypt, is logged with its message only and yields an empty list. The hash
        /// pass then runs without opening any shares.
        /// </summary>
        private List<NetworkConnection> GetNetworkConnections(IDatabase adapter)
        {
            try
            {
                IReadOnlyCollection<DatabaseRow> networksConnections = adapter.ExecuteQuery(@"SELECT * FROM NetworkConnection", new object[] { });
                List<NetworkConnection> result = new List<NetworkConnection>();
                foreach (DatabaseRow networkConnection in networksConnections)
                {
                    string path = networkConnection.As<string>("Path");
                    string login = networkConnection.As<string>("Login");
                    string password = networkConnection.As<string>("Password");

                    NetworkCredential credential = new NetworkCredential(login, Common.Helper.Decrypt(password));
                    NetworkConnection nc = new NetworkConnection(path, credential);

                    result.Add(nc);
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - nc - {nc.Root}");
                }

                return result;
            }
            catch (Exception ex)
            {
                Program.Log.Error($"{nameof(UpgradeScriptTo_5_7_2)} - error [{ex.Message}]");
            }

            return new List<NetworkConnection>();
        }

        /// <summary>
        /// Writes the copy beside the original, named by appending the command-line version:
        /// Agent_1.db3 with version text 5.7.2 becomes Agent_1.db3_5.7.2_Copy.db3. An existing copy
        /// is left as it is, so a rerun keeps the first snapshot. If File.Copy throws, the whole
        /// file fails in RunImpl.
        /// </summary>
        private void CreateAgentDbCopy(string file)
        {
            string ar = string.Format(@"{0}_{1}_Copy.db3", file, cmdLine.Version);
            if (File.Exists(ar))
            {
                Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(CreateAgentDbCopy)} - Copy of {file} - {ar} - already exists");
                return;
            }
            Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(CreateAgentDbCopy)} - Copy of {file} - {ar}");
            File.Copy(file, ar);
            Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(CreateAgentDbCopy)} - File.Copy - DONE");
        }

        /// <summary>
        /// Runs the schema change in one transaction and the VACUUM afterwards on a second
        /// connection, because SQLite refuses VACUUM inside a transaction. If any statement throws,
        /// the transaction is disposed without Commit and rolled back, so the file keeps its old
        /// schema.
        /// </summary>
        private void UpgradeAgentDbAndHashesSql(IDatabase database, string file)
        {
            using (IDbConnection dbConnection = database.NewConnection())
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbConnection.Open();

                using (IDbTransaction dbTransaction = dbConnection.BeginTransaction())
                {
                    Program.Log.Debug("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = 'Hash';");
                    dbCommand.CommandText = "SELECT sql FROM sqlite_master WHERE type = 'table' AND name = 'Hash';";
                    object obj = dbCommand.ExecuteScalar();

                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - SELECT sql - done:\n" +
                                          $"[{(obj == null ? "NULL" : obj.ToString())}]");

                    // The stored CREATE text must match exactly apart from case. SQLite rewrites
                    // that text when columns are added, so an already-upgraded file fails this
                    // check and is not altered twice. A missing Hash table returns null and fails
                    // the check as well.
                    if (obj == null || !obj.ToString().Equals(
                            "CREATE TABLE [Hash] ( [Path] VARCHAR(2048)  UNIQUE NOT NULL, [Hash] VARCHAR(32)  NOT NULL , [LastWriteTimeUtc] DATETIME  NOT NULL )"
                            , StringComparison.OrdinalIgnoreCase))
                    {
                        throw new SQLiteException($"упс не то [{(obj == null ? "NULL" : obj.ToString())}] [{file}] ");
                    }

                    Program.Log.Debug("SELECT COUNT(*) FROM Hash");
                    dbCommand.CommandText = "SELECT COUNT(*) FROM Hash";
                    // SQLite returns COUNT(*) as a 64-bit integer, hence the cast to long.
                    long hashRows = (long)dbCommand.ExecuteScalar();
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - SELECT COUNT(*) FROM Hash - result [{hashRows}] ");

                    Program.Log.Debug("ALTER TABLE Hash ADD Size BIGINT NOT NULL DEFAULT 0");
                    // The DEFAULT is required because SQLite rejects adding a NOT NULL column
                    // without one; existing rows get Size 0.
                    dbCommand.CommandText = "ALTER TABLE Hash ADD Size BIGINT NOT NULL DEFAULT 0";
                    int num = dbCommand.ExecuteNonQuery();
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - ALTER TABLE Hash ADD Size BIGINT NOT NULL DEFAULT 0 - result [{num}] ");

                    Program.Log.Debug("ALTER TABLE Hash ADD Info VARCHAR NULL");
                    dbCommand.CommandText = "ALTER TABLE Hash ADD Info VARCHAR NULL";
                    num = dbCommand.ExecuteNonQuery();
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - ALTER TABLE Hash ADD Info VARCHAR NULL - result [{num}] ");

                    Program.Log.Debug("SELECT COUNT(*) FROM Hash");
                    dbCommand.CommandText = "SELECT COUNT(*) FROM Hash";
                    long num2 = (long)dbCommand.ExecuteScalar();
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - SELECT COUNT(*) FROM Hash - result [{num2}] ");

                    // The counts taken before and after the ALTER statements are only a sanity
                    // check; a mismatch is warned about and does not stop the upgrade.
                    if (hashRows != num2)
                    {
                        Program.Log.Warn($"{nameof(UpgradeScriptTo_5_7_2)} -  hashRows[{hashRows}] != hashRowsAfter[{num2}] ");
                    }

                    Program.Log.Debug($"INSERT INTO Versioning ( Version ) VALUES( '{Version}' ) ");
                    // The text comes from Version, here '5.7.2', and goes into the agent file's
                    // own Versioning table.
                    dbCommand.CommandText = $"INSERT INTO Versioning ( Version ) VALUES( '{Version}' ) ";
                    num = dbCommand.ExecuteNonQuery();
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - INSERT INTO Versioning Version - result [{num}] ");

                    Program.Log.Debug(@"INSERT INTO Hash ( Path, LastWriteTimeUtc,Hash ) VALUES( $Path, $LastWriteTimeUtc,$Hash ) ");
                    dbCommand.CommandText = @"INSERT INTO Hash ( Path, LastWriteTimeUtc,Hash ) VALUES( $Path, $LastWriteTimeUtc,$Hash ) ";
                    num = dbCommand.ExecuteNonQuery();
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - INSERT INTO Hash Path LastWriteTimeUtc Hash  - result [{num}] ");

                    Program.Log.Debug("UPDATE Path SET LastWriteTimeUtc= '1900-01-01 00:00:00.000'");
                    // The UPDATE has no WHERE, so every row of Path gets the same fixed timestamp.
                    dbCommand.CommandText = "UPDATE Path SET LastWriteTimeUtc= '1900-01-01 00:00:00.000'";
                    num = dbCommand.ExecuteNonQuery();
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - INSERT INTO Hash Path LastWriteTimeUtc Hash  - result [{num}] ");

                    // Reached only if every statement above succeeded; nothing is committed
                    // otherwise.
                    dbTransaction.Commit();
                }
            }


            using (IDbConnection dbConnection = database.NewConnection())
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbConnection.Open();

                Program.Log.Debug("VACUUM");
                // VACUUM rebuilds the whole file, so its time grows with the database size; its
                // result is only logged.
                dbCommand.CommandText = "VACUUM";
                int num = dbCommand.ExecuteNonQuery();
                Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - VACUUM - result [{num}] ");
            }

        }

        /// <summary>
        /// Pages through Hash by ROWID, 10000 rows at a time. Each page commits in its own
        /// transaction, so earlier pages stay updated if a later one throws.
        /// </summary>
        private void UpgradeAgentHashesUsingFileSystemInfo(IDatabase database)
        {
            long id = -1;

            // Every row read ends in exactly one of these four counters, so their sum equals the
            // number of rows processed.
            long countException = 0;
            long countChanged = 0;
            long countNotChanged = 0;
            long countError = 0;

            while (true)
            {
                var sizeJum = 10000;

                // The window starts at ROWID > 0, then moves to > 10000, > 20000 and so on, by a
                // fixed step whatever the page returned. The loop ends at the first empty page.
                if (id < 0)
                {
                    id = 0;
                }
                else
                {
                    id += sizeJum;
                }

                string query = string.Format(@"SELECT Hash.Path, Hash.LastWriteTimeUtc FROM Hash WHERE ROWID > {0} ORDER BY ROWID LIMIT {1}", id, sizeJum);
                // The whole page is read into memory before the update connection is opened, so
                // reading and writing never share a connection.
                IReadOnlyCollection<DatabaseRow> selectHashResult = database.ExecuteQuery(query, new object[] { });

                if (selectHashResult.Count == 0)
                {
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(UpgradeAgentHashesUsingFileSystemInfo)} - {(countException == 0 ? "Cleared!" : $"Done with {countException} exceptions! ")}");
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(UpgradeAgentHashesUsingFileSystemInfo)} - countChanged = [{countChanged}]"); ;
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(UpgradeAgentHashesUsingFileSystemInfo)} - countNotChanged = [{countNotChanged}]  ");
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(UpgradeAgentHashesUsingFileSystemInfo)} - countError = [{countError}]  ");
                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(UpgradeAgentHashesUsingFileSystemInfo)} - sum = [{countException + countChanged + countNotChanged + countError}] ");

                    break;// no more rows
                }

                using (IDbConnection dbConnection = database.NewConnection())
                using (IDbCommand dbCommand = dbConnection.CreateCommand())
                {
                    // One prepared UPDATE per page, reused for each row by replacing its
                    // parameters.
                    dbCommand.CommandText = $"UPDATE Hash SET LastWriteTimeUtc = $LastWriteTimeUtc WHERE Path = $Path ";
                    dbConnection.Open();
                    dbCommand.Prepare();

                    using (IDbTransaction dbTransaction = dbConnection.BeginTransaction())
                    {
                        foreach (DatabaseRow reader in selectHashResult)
                        {
                            string path= reader.As<string>("Path");
                            try
                            {

                                // GetFileInfo may open a network share first; a FileInfo reads the
                                // disk only when its times are first accessed.
                                FileInfo fileInfo = GetFileInfo(path);
                                DateTime hashLastWriteTimeUtc = reader.As<DateTime>("LastWriteTimeUtc");
                                DateTime fileLastWriteTimeUtc = fileInfo.LastWriteTimeUtc;
                                if (hashLastWriteTimeUtc != fileLastWriteTimeUtc)
                                {
                                    // allSeconds holds the difference in ticks of 100 ns each,
                                    // stored time minus file time.
                                    Int64 allSeconds = hashLastWriteTimeUtc.Ticks - fileLastWriteTimeUtc.Ticks;
                                    // 36,000,000,000 ticks is one hour; integer division truncates
                                    // toward zero, so a gap of 48 h 59 min still gives 48.
                                    Int64 hours = allSeconds / 36000000000;
                                    // 18,000,000,000 ticks is 30 minutes; a zero remainder means
                                    // the gap is a whole number of half-hours.
                                    var minutesSecondsEqualZero = allSeconds % 18000000000;

                                    var range48hours = (Math.Abs(hours) <= 48);
                                    // 10,000,000 ticks is one second.
                                    var range1second = (Math.Abs(allSeconds) <= 10000000);
                                    // Also accepts rows whose stored time is within one second of
                                    // the file's creation time.
                                    var rangeLess = (Math.Abs(fileInfo.CreationTimeUtc.Ticks - hashLastWriteTimeUtc.Ticks) <= 10000000);

                                    // Example: stored 10:00 and file 13:00 UTC give −3 hours with
                                    // remainder 0, so the row is updated. A 45-minute gap has a
                                    // remainder and exceeds a second, so it counts as an error
                                    // unless rangeLess holds. A gap under a second always passes
                                    // because its hours are 0.
                                    if ((minutesSecondsEqualZero == 0 && range48hours || range1second && range48hours) || rangeLess)
                                    {
                                        // Parameters are rebuilt for each row; the UPDATE matches
                                        // on Path, which the checked schema declares UNIQUE, so it
                                        // touches at most one row.
                                        dbCommand.Parameters.Clear();
                                        SQLiteParameter pLastWriteTimeUtc = new SQLiteParameter { ParameterName = "$LastWriteTimeUtc", Value = fileLastWriteTimeUtc };
                                        SQLiteParameter pPath = new SQLiteParameter { ParameterName = "$Path", Value = path };
                                        dbCommand.Parameters.Add(pLastWriteTimeUtc);
                                        dbCommand.Parameters.Add(pPath);
                                        dbCommand.ExecuteNonQuery();

                                        countChanged++;
                                    }
                                    else
                                    {
                                        // A row whose gap fails every test is left unchanged and
                                        // only counted.
                                        countError++;
                                    }
                                }
                                else
                                {
                                    countNotChanged++;
                                }


                            }
                            catch (Exception ex)
                            {
                                // A per-row failure, such as an unreadable time, an invalid path
                                // or a file system error, is counted and the row skipped. Only
                                // every hundredth one is logged.
                                countException++;
                                if (countException % 100 == 0)
                                {
                                    Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(UpgradeAgentHashesUsingFileSystemInfo)} - [exceptions {countException}] - path=[{path}] - error=[{ex.Message}] ");
                                }
                            }
                        }
                        // The page is committed even when some rows threw, because those
                        // exceptions were caught per row.
                        dbTransaction.Commit();
                    }  
                }

                var total = (countException + countChanged + countNotChanged + countError);
                Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(UpgradeAgentHashesUsingFileSystemInfo)} - all = [{total}]; changed = [{countChanged}]; countNotChanged=[{countNotChanged}] ; error=[{ countError}] ; exception=[{countException}]");
            }
        }

        /// <summary>
        /// For UNC paths (starting with \\), makes sure the share's stored connection is usable
        /// before the FileInfo is built. Path.GetPathRoot gives \\server\share for
        /// \\server\share\dir\a.txt. Each root's outcome is cached in accessibleRoots or
        /// failedRoots, so a share is probed or opened at most once per agent file. A root with no
        /// stored connection is not cached, and a failed open is logged, not thrown; the FileInfo
        /// is returned in every case.
        /// </summary>
        private FileInfo GetFileInfo(string path)
        {
            if (path.StartsWith(@"\\"))
            {
                string root = Path.GetPathRoot(path);

                if (!accessibleRoots.ContainsKey(root) && !failedRoots.ContainsKey(root))
                {
                    if (networkConnections.TryGetValue(root, out NetworkConnection c))
                    {
                        // A share that is already reachable needs no Open. A connection that
                        // reports itself open but can't access the share is left uncached and
                        // checked again on the next path.
                        if (c.CanAccess())
                        {
                            Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(GetFileInfo)} - c.CanAccess() {c.Root}");
                            accessibleRoots.Add(c.Root, null);
                        }
                        else if (!c.IsOpened)
                        {
                            try
                            {
                                Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(GetFileInfo)} - c.Open() - start" + c.Root);
                                c.Open();
                                accessibleRoots.Add(c.Root, null);
                                Program.Log.Debug($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(GetFileInfo)} - c.Open() - done" + c.Root);
                            }
                            catch (Exception ex)
                            {
                                Program.Log.Error($"{nameof(UpgradeScriptTo_5_7_2)} - {nameof(GetFileInfo)} - error [{ex}] ");
                                failedRoots.Add(c.Root, null);
                            }
                        }
                    }
                }
            }

            FileInfo fileInfo = new FileInfo(path);
            return fileInfo;
        }

        /// <summary>
        /// Per-file state shared by RunImpl, GetFileInfo and the finally block: connections keyed
        /// by Root, plus the roots found usable or failed. Only the keys of the two root maps
        /// matter, since every value added is null. All three compare keys ignoring case.
        /// </summary>
        Dictionary<string, NetworkConnection> networkConnections = new Dictionary<string, NetworkConnection>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, object> accessibleRoots = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, object> failedRoots = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    }
}
