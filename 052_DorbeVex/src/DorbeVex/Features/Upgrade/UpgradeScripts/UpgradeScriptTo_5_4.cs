/*
 * Below version 5.4, converts the old Backup data into three new forms. It copies Backup rows into
 * a new BackupUpgrade table, builds a LocalVolumeUpgrade table from Backup and LastLikevBuffer
 * rows, and moves each backup's filter columns into per-backup UserSettings. The steps run in that
 * order, and each reads its source rows in full before writing. Table writes use a prepared
 * command on a fresh connection inside one transaction per table, while the settings step goes
 * through UserSettings.Load and Save keyed by the backup path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using VALSAFEN.Client.Core.DB;
using DorbeVex.Common.DB;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;

using DorbeVex.Features.Upgrade.Settings;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    class UpgradeScriptTo_5_4 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_4(UpgradeCommandLine options) : base(options)
        {
        }

        protected override Version Version
        {
            get { return new Version(5, 4); }
        }

        protected override void RunImpl()
        {
            if (StorageDbVersion() < Version)
            {
                CreateUpgradeTable();
                CreateNewBackupVolumeTable();
                CreateBackupModeSettings();
            }
        }

        private void CreateBackupModeSettings()
        {
            Program.Log.Debug("CreateBackupModeSettings");

            var OldBackups = StorageDb.ExecuteQuery("SELECT Path, IncludeFilterEnabled, ExcludeFilterEnabled, Filter FROM Backup");

            foreach (DatabaseRow Backup in OldBackups)
            {
                // All rows come from the same SELECT, so if one row lacks these columns every row
                // does, and returning ends the whole step.
                if (!Backup.HasField("IncludeFilterEnabled") || !Backup.HasField("ExcludeFilterEnabled") || !Backup.HasField("Filter"))
                    return;

                string BackupPath = Backup["Path"].ToString();
                // CommonApplicationDataFolder is assigned through the UserSettings type, so it is
                // shared state, and it is set before each Load.
                UserSettings.CommonApplicationDataFolder = CommonApplicationDataFolder;
                var BackupSettings = UserSettings.Load(Backup["Path"].ToString());

                // If any settings were loaded for backup, we cancel and assume upgrade has hapened elsewhere
                if (!string.IsNullOrEmpty(BackupSettings.ExcludeFilesFilter) || !string.IsNullOrEmpty(BackupSettings.IncludeFilesFilter))
                    continue;

                // Include wins: when both flags are true, Filter goes only to IncludeFilesFilter.
                // When both are false, the flags are saved but no filter text is copied.
                BackupSettings.IncludeFilterEnabled = Backup.As<bool>("IncludeFilterEnabled");
                BackupSettings.ExcludeFilterEnabled = Backup.As<bool>("ExcludeFilterEnabled");

                if(BackupSettings.IncludeFilterEnabled)
                    BackupSettings.IncludeFilesFilter = Backup["Filter"].ToString();
                else if(BackupSettings.ExcludeFilterEnabled)
                    BackupSettings.ExcludeFilesFilter = Backup["Filter"].ToString();

                BackupSettings.Save(BackupPath);
            }
        }

        private void CreateUpgradeTable()
        {
            Program.Log.Debug("CreateUpgradeTable");

            // Backup rows are read before the new table exists, so the copy uses the old columns
            // only.
            var OldBackupRows = StorageDb.ExecuteQuery(
@"
SELECT * FROM Backup
");

            Program.Log.Debug("Creating Table 'BackupBackup'.");
            StorageDb.ExecuteNonQuery(@"
CREATE TABLE if not exists [BackupUpgrade](
    [Path] TEXT UNIQUE,
    [SourceFolder] TEXT,
    [BackupWriter] TEXT,
    [BackupOption] INTEGER,
    PRIMARY KEY ([Path])
)");

            Program.Log.Debug("Clearing Table 'BackupUpgrade'.");
            // BackupUpgrade is emptied on each run, so a repeated run rebuilds it from Backup
            // instead of mixing with earlier rows.
            StorageDb.ExecuteNonQuery(@"DELETE FROM BackupUpgrade");

            //Backup - > BackupUpgrade
            using (var Conn = StorageDb.NewConnection())
            using (var Cmd = Conn.CreateCommand())
            {
                Program.Log.Debug("Inserting into 'BackupBackup'.");
                Cmd.CommandText =
                @"
insert or ignore into BackupUpgrade (Path, SourceFolder, BackupWriter, BackupOption)
       values (?, ?, ?, ?)
";
                Cmd.Prepare();

                Conn.Open();
                int added = 0;
                using (var Transaction = Conn.BeginTransaction())
                {
                    foreach (var Row in OldBackupRows)
                    {
                        // Column mapping: Path stays Path, FilePath becomes SourceFolder,
                        // BackupDestination becomes BackupWriter, and Mode becomes BackupOption.
                        StorageDb.ExecuteNonQuery(
                            Cmd,
                            Row["Path"],
                            Row["FilePath"],
                            Row["BackupDestination"],
                            Row["Mode"]
                            );

                        // added counts every row handed to the insert, including rows ignored for
                        // a duplicate Path. Progress is logged at 1000, 2000 and so on, and the
                        // total after Commit.
                        if ((added = (added + 1)) % 1000 == 0)
                            Program.Log.Debug("Added {0}", added);

                    }
                    Transaction.Commit();
                    Program.Log.Debug("Added {0}", added);
                }
            }
        }

        private void CreateNewBackupVolumeTable()
        {
            Program.Log.Debug("CreateNewBackupVolumeTable");

            // Both source tables are read in full before LocalVolumeUpgrade is created or written.
            var OldBackupRows = StorageDb.ExecuteQuery(
@"
SELECT * FROM Backup
");
            var OldLocalVolumeRows = StorageDb.ExecuteQuery(
@"
SELECT * FROM LastLikevBuffer
");
            Program.Log.Debug("Creating Table 'BackupVolume'.");
            StorageDb.ExecuteNonQuery(@"
CREATE TABLE if not exists [LocalVolumeUpgrade](
    [Id] Integer auto increment,
    [VolumePath] TEXT COLLATE NOCASE,
    [LastModified] INTEGER,
    PRIMARY KEY ([Id])
)");

            // Backup - > LocalVolumeUpgrade
            using (var Conn = StorageDb.NewConnection())
            using (var Cmd = Conn.CreateCommand())
            {
                Cmd.CommandText =
@"
insert or ignore into LocalVolumeUpgrade (VolumePath, LastModified) 
                            values (?, ?)
";
                Cmd.Prepare();

                Conn.Open();
                using (var Transaction = Conn.BeginTransaction())
                {
                    // Both row sets go through the same prepared command in one transaction. The
                    // logged counts are rows passed to the insert, not rows stored.
                    int added = AddBackupVolumes(Cmd, OldBackupRows);
                    Program.Log.Debug("Added {0} backup volumes", added);
                    added = AddLocalVolumes(Cmd, OldLocalVolumeRows);
                    Program.Log.Debug("Added {0} local volumes", added);

                    Transaction.Commit();
                }
            }

            // The indexes are created after the bulk insert, so the inserts do not have to
            // maintain them row by row.
            Program.Log.Debug("Creating index 'LocalVolumeUpgradePathIndex'.");
            StorageDb.ExecuteNonQuery(@"CREATE INDEX if not exists [LocalVolumeUpgradePathIndex] ON [LocalVolumeUpgrade] ([VolumePath] ASC)");
            Program.Log.Debug("Creating index 'LocalVolumeUpgradeModifiedIndex'.");
            StorageDb.ExecuteNonQuery(@"CREATE INDEX if not exists [LocalVolumeUpgradeModifiedIndex] ON [LocalVolumeUpgrade] ([LastModified] DESC)");
        }

        private int AddBackupVolumes(IDbCommand Cmd, IEnumerable<DatabaseRow> Rows)
        {
            int added = 0;
            foreach (var Row in Rows)
            {
                // Backup rows start as IsOnlineBackup, and IsLiveProtect is OR-ed in when
                // LiveProtect reads true. If reading LiveProtect throws, the message is logged and
                // the row keeps the base flag.
                BackupOption Option = BackupOption.IsOnlineBackup;
                try
                {
                    if (Row.As<bool>("LiveProtect"))
                        Option |= BackupOption.IsLiveProtect;
                }
                catch (Exception ex)
                {
                    Program.Log.Error(ex.Message);
                }

                StorageDb.ExecuteNonQuery(Cmd, Row["Path"], Row["SourcePath"], Row["TargetFolder"], Option);
                added++;
            }
            return added;
        }

        private int AddLocalVolumes(IDbCommand Cmd, IEnumerable<DatabaseRow> Rows)
        {
            int added = 0;
            foreach (var Row in Rows)
            {
                // Local volume rows also carry IsFolder, so a LiveProtect row here ends up as
                // IsOnlineBackup | IsFolder | IsLiveProtect.
                BackupOption Option = BackupOption.IsOnlineBackup | BackupOption.IsFolder;
                try
                {
                    if (Row.As<bool>("LiveProtect"))
                        Option |= BackupOption.IsLiveProtect;
                }
                catch (Exception ex)
                {
                    Program.Log.Error(ex.Message);
                }

                StorageDb.ExecuteNonQuery(Cmd, Row["File"], Row["Timestamp"], Row["TargetPath"], Option);
                added++;
            }
            return added;
        }
    }
}
