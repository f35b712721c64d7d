/*
 * Below version 5.6, adds three BackupUpgrade columns: BackupSourceType with default 1,
 * SnapshotPath as case-insensitive text with default null, and SnapshotTimeout with default 120.
 * Each ALTER runs only when ColumnExists reports the column absent, so a partly upgraded table
 * gets just the missing ones.
 */
using System;


namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    class UpgradeScriptTo_5_6 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_6(UpgradeCommandLine options) : base(options)
        {
        }

        protected override Version Version
        {
            get { return new Version(5, 6); }
        }

        protected override void RunImpl()
        {
            if (StorageDbVersion() < Version)
            {
                if (!StorageDb.ColumnExists("BackupUpgrade", "BackupSourceType"))
                    StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupUpgrade ADD (BackupSourceType INTEGER DEFAULT 1)"); // BackupSourceType.File
                if (!StorageDb.ColumnExists("BackupUpgrade", "SnapshotPath"))
                    StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupUpgrade ADD (SnapshotPath TEXT COLLATE NOCASE DEFAULT null)");
                if (!StorageDb.ColumnExists("BackupUpgrade", "SnapshotTimeout"))
                    StorageDb.ExecuteNonQuery(@"ALTER TABLE BackupUpgrade ADD (SnapshotTimeout INTEGER DEFAULT 120)"); // 120 = SnapshotVssOptions.MaxSnapshotTimoutSeconds
            }
        }
    }
}
