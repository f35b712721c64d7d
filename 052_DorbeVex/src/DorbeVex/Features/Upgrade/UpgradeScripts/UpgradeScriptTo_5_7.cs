/*
 * Below version 5.7, adds the VssSnapshotAttempts, VssSnapshotTimeout and OptionFlags columns to
 * BackupUpgrade where they are absent, then converts SourceTimeStamp values from local time to UTC
 * in every "*.version.db" file. That is the same naming that UpgradeScriptTo_5_3 uses for
 * per-backup version databases. Each file is opened as a new Database over a SqliteDatabaseAdapter
 * that logs to Program.Log, and is handed to UpdateVersionDB, which pages through SVFile and
 * rewrites the timestamps row by row.
 */
using System;
using System.IO;
using System.Linq;

using VALSAFEN.Client.Core.DB;
using DorbeVex.Common.DB;
using DorbeVex.Features.Upgrade.Settings;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    class UpgradeScriptTo_5_7 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_7(UpgradeCommandLine options) : base(options)
        {
        }

        protected override Version Version
        {
            get { return new Version(5, 7); }
        }

        protected override void RunImpl()
        {
            if (StorageDbVersion() < Version)
            {
                // Each ALTER is logged before it runs, and is skipped when the column already
                // exists, so only missing columns are added.
                if (!StorageDb.ColumnExists("BackupUpgrade", "VssSnapshotAttempts"))
                {
                    Program.Log.Debug(@"ALTER TABLE BackupUpgrade ADD (VssSnapshotAttempts INTEGER DEFAULT 5)");
                    StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupUpgrade ADD (VssSnapshotAttempts INTEGER DEFAULT 5)"); // SnapshotVssOptions.DefaultSnapshotAttempts
                }

                if (!StorageDb.ColumnExists("BackupUpgrade", "VssSnapshotTimeout"))
                {
                    Program.Log.Debug(@"ALTER TABLE BackupUpgrade ADD (VssSnapshotTimeout INTEGER DEFAULT 1000)");
                    StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupUpgrade ADD (VssSnapshotTimeout INTEGER DEFAULT 1000)"); // SnapshotVssOptions.DefaultSnapshotTimeoutSeconds
                }

                if (!StorageDb.ColumnExists("BackupUpgrade", "OptionFlags"))
                {
                    Program.Log.Debug(@"ALTER TABLE BackupUpgrade ADD (OptionFlags INTEGER DEFAULT 0)");
                    StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupUpgrade ADD (OptionFlags INTEGER DEFAULT 0)"); // BackupOption.None
                }
                // The search covers only the top level of the common data folder.
                var VersionDbFiles = Directory.GetFiles(CommonApplicationDataFolder, "*.version.db");
                foreach(string VersionDbFile in VersionDbFiles)
                {
                    Program.Log.Info("Upgrading file {0} to UTC", VersionDbFile);
                    var Db = new Database(new SqliteDatabaseAdapter(VersionDbFile));
                    Db.Log = Program.Log;
                    UpdateVersionDB(Db);
                }
            }
        }

        private void UpdateVersionDB(IDatabase Db)
        {
            // Offset starts at -1 so that the first page reads from 0, then 10000, 20000 and so
            // on. In the format string, {1} is the page size and {0} is the offset.
            long Offset = -1;
            while (true)
            {
                if (Offset < 0) Offset = 0;
                else Offset += 10000;
                // rowid is selected as RowKey so the UPDATE hits exactly one row even when several
                // rows share a SourcePath.
                string Query = string.Format("SELECT rowid AS RowKey, SourceVersion, SourcePath, SourceTimeStamp, TargetPath, Version FROM SVFile limit {1} OFFSET {0}", Offset, 10000);
                var Rows = Db.ExecuteQuery(Query);
                if (Rows.Count == 0)
                {
                    Program.Log.Info("Done");
                    break;
                }

                // Each page gets its own connection and prepared command, and Commit is called
                // once per page.
                using (var Conn = Db.NewConnection())
                using (var Cmd = Conn.CreateCommand())
                {
                    Cmd.CommandText = @"UPDATE SVFile SET SourceTimeStamp = ? WHERE rowid = ?";
                    Conn.Open();
                    Cmd.Prepare();
                    using (var Trsn = Conn.BeginTransaction())
                    {
                        foreach (var Row in Rows)
                        {
                            var SourcePath = Row["SourcePath"].ToString();
                            // SpecifyKind only labels the stored value as local without changing
                            // it, and ToUniversalTime then applies this machine's offset for that
                            // date. For example, 12:00 stored on a UTC+2 machine becomes 10:00.
                            var LocalTimestamp = DateTime.SpecifyKind(Row.As<DateTime>("SourceTimeStamp"), DateTimeKind.Local);
                            var UniversalTimestamp = LocalTimestamp.ToUniversalTime();
                            Db.ExecuteNonQuery(Cmd, UniversalTimestamp, Row["RowKey"]);
                        }

                        Trsn.Commit();
                    }
                }
                // Offset plus this page's row count is the running total. For example, a second
                // page of 3000 rows logs 13000.
                Program.Log.Info("SvFile: Total updates {0}", Offset+Rows.Count);
            }
        }
    }
}
