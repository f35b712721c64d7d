/*
 * Upgrades stored data to version 4.8 by rebuilding Task with two new flag columns,
 * CreateNewEmptyTask and CreateTaskThenMakeSilent, and rebuilding TaskItem and TaskProtectItem
 * alongside it. RunImpl sends the config list to MdbConfig and then the protect list to
 * MdbProtect. The config list sets Task rows of type 3 to type 1 and creates the three __V2
 * tables. For each table it then copies the rows across, drops the original and renames the copy
 * to the original name. The protect list rewrites history and statistics text columns in place.
 */
using System;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
	/// <summary>
	/// Version 4.8:
	///   Standalone Tasks: add createNewEmptyTask and createTaskThenMakeSilent
	///     config params to task table
	/// </summary>
	class UpgradeScriptTo_4_8 : UpgradeScript
	{
		public UpgradeScriptTo_4_8(UpgradeCommandLine commandLine)
			: base(commandLine)
		{ }

		protected override Version Version
		{
			get { return new Version(4, 8); }
		}

		protected override void RunImpl()
		{
			// Runs the config list before the protect list. The protect list touches no table that
			// the config list rebuilds.
			MdbConfig.ExecuteNonQuery(GetSqlCreateStandaloneTasksScripts());
			MdbProtect.ExecuteNonQuery(GetProtectSqlCreateStandaloneTasksScripts());
		}

		/// <summary>
		/// The Task copy selects 0, 0 as its last two values, so every migrated task starts with
		/// both new flags false. The copies into TaskItem__V2 and TaskProtectItem__V2 fail if the
		/// old table holds rows that break the new keys or constraints. Examples are two TaskItem
		/// rows sharing TaskId, ItemType, SortOrder and Name, or a NULL in a column now declared
		/// NOT NULL.
		/// </summary>
		string[] GetSqlCreateStandaloneTasksScripts()
		{
			// All three CREATE statements come before any copy. Task__V2 has no IF NOT EXISTS, so
			// its CREATE fails if a table of that name is already present; the other two CREATEs
			// are skipped in that case. For each table the copy comes before the DROP so no row is
			// lost, and the DROP comes before the RENAME so the old name is free.
			var scripts = new string[]
			{
				"UPDATE Task SET TaskType=1 WHERE TaskType=3",
				@"CREATE TABLE Task__V2 (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  EncryptionPassword TEXT,
  IsScheduled BOOLEAN,
  Name TEXT,
  Schedule INTEGER,
  SchedulePriority INTEGER,
  TestDate TEXT,
  RestoreType INTEGER,
  FileId TEXT,
  RestoreToPath TEXT,
  RestoreLoginName TEXT,
  TaskType INTEGER,
  CreateNewEmptyTask BOOLEAN,
  CreateTaskThenMakeSilent BOOLEAN
)",
				@"CREATE TABLE IF NOT EXISTS TaskItem__V2
(
    TaskId          INTEGER NOT NULL,
    TimeLimitTime   TEXT NOT NULL,
    TimeLimitState  TEXT NOT NULL,
    IsActive        BOOLEAN NOT NULL,
    IsLocked        BOOLEAN NOT NULL,    
    ItemType        INTEGER NOT NULL,    
    SortOrder       INTEGER NOT NULL,
    Name            TEXT NOT NULL,
    Value           TEXT NOT NULL,

    PRIMARY KEY (TaskId, ItemType, SortOrder, Name)
);
",
				@"CREATE TABLE IF NOT EXISTS TaskProtectItem__V2
(
    Id                          INTEGER PRIMARY KEY AUTOINCREMENT,
    TaskId                      INTEGER NOT NULL,
    Status                      TEXT NOT NULL,
    OriginalPath                TEXT NOT NULL,    
    FileServerPath              TEXT,
    FileServerVersion           INTEGER,
    FileServerModificationDate  INTEGER,
    IsFolder                    BOOLEAN NOT NULL,
    IsDeleted                   BOOLEAN NOT NULL,
    LastModificationCheck       TEXT,
    LastModificationCount       INTEGER NOT NULL,
    DownloadedDate              TEXT,
    Type                        INTEGER NOT NULL,

    CONSTRAINT unique_TaskProtectId UNIQUE (OriginalPath, Type, TaskId)
)
",
				@"INSERT INTO Task__V2
SELECT Id, 
	   EncryptionPassword, 
	   IsScheduled, 
	   Name, 
       Schedule, 
       SchedulePriority, 
       TestDate, 
       RestoreType, 
       FileId, 
       RestoreToPath, 
       RestoreLoginName, 
       TaskType, 
       0, 
       0 
FROM Task",
				"DROP TABLE Task",
				"ALTER TABLE Task__V2 RENAME TO Task",
				@"INSERT INTO TaskItem__V2
SELECT TaskId,
       TimeLimitTime,
       TimeLimitState,
       IsActive,
       IsLocked,
       ItemType,
       SortOrder,
       Name,
       Value
FROM TaskItem
",
				"DROP TABLE TaskItem",
				"ALTER TABLE TaskItem__V2 RENAME TO TaskItem",
				@"INSERT INTO TaskProtectItem__V2
SELECT  Id,
        TaskId,
        Status,
        OriginalPath,
        FileServerPath,
        FileServerVersion,
        FileServerModificationDate,
        IsFolder,
        IsDeleted,
        LastModificationCheck,
        LastModificationCount,
        DownloadedDate,
        Type
FROM TaskProtectItem
",
				"DROP TABLE TaskProtectItem",
				"ALTER TABLE TaskProtectItem__V2 RENAME TO TaskProtectItem"
			};

			return scripts;
		}

      string[] GetProtectSqlCreateStandaloneTasksScripts()
		{
			// Unlike the 4.5.5 list, TaskHistory has no 'Backup3' branch here, so each TaskType is
			// written back as it was. Only LogLevel changes: 'Warning', 'wARNING' and 'wARNing'
			// become 'WARNING'. The other CASE lists map each listed name to itself and keep
			// unlisted values through ELSE.
			var scripts = new string[]
         {
            @"
UPDATE CacheRebuildState 
SET BackupType=(
    CASE BackupType WHEN 'Backup' THEN 'Backup'
                    WHEN 'Restore' THEN 'Restore'
                    WHEN 'BackupNow' THEN 'BackupNow'
                    WHEN 'BackupUpdateOnly' THEN 'BackupUpdateOnly'
                    WHEN 'BackupNowRestoreEmptyTask' THEN 'BackupNowRestoreEmptyTask'
                    WHEN 'LinuxSilentBackup' THEN 'LinuxSilentBackup'
                    ELSE BackupType
    END
);
UPDATE ScannerHistory 
SET BackupType=(
    CASE BackupType WHEN 'Backup' THEN 'Backup'
                    WHEN 'Restore' THEN 'Restore'
                    WHEN 'BackupNow' THEN 'BackupNow'
                    WHEN 'BackupUpdateOnly' THEN 'BackupUpdateOnly'
                    WHEN 'BackupNowRestoreEmptyTask' THEN 'BackupNowRestoreEmptyTask'
                    WHEN 'LinuxSilentBackup' THEN 'LinuxSilentBackup'
                    ELSE BackupType
    END
)
"
                ,
                @"
UPDATE TaskHistory
SET TaskType=(
    CASE TaskType WHEN 'Backup' THEN 'Backup'
                    WHEN 'Restore' THEN 'Restore'
                    WHEN 'BackupNow' THEN 'BackupNow'
                    WHEN 'BackupUpdateOnly' THEN 'BackupUpdateOnly'
                    WHEN 'BackupNowRestoreEmptyTask' THEN 'BackupNowRestoreEmptyTask'
                    WHEN 'LinuxSilentBackup' THEN 'LinuxSilentBackup'
                    ELSE TaskType
    END
),
LogLevel=(
    CASE LogLevel WHEN 'Warning' THEN 'WARNING'
                  WHEN 'wARNING' THEN 'WARNING'
                  WHEN 'wARNing' THEN 'WARNING'
                  ELSE LogLevel
    END
);
UPDATE StatsLog
SET StatsType=(
    CASE StatsType WHEN 'Selected' THEN 'Selected'
                          WHEN 'Diff' THEN 'Diff'
                          WHEN 'SinceLast' THEN 'SinceLast'
                          WHEN 'FullStats' THEN 'FullStats'
                          WHEN 'Startup' THEN 'Startup'
                          WHEN 'BackupStarted' THEN 'BackupStarted'
                          WHEN 'BackupFinished' THEN 'BackupFinished'
                          WHEN 'RestoreStarted' THEN 'RestoreStarted'
                          WHEN 'RestoreFinished' THEN 'RestoreFinished'
                          WHEN 'BackupNowRestoreEmptyTask' THEN 'BackupNowRestoreEmptyTask'
                          ELSE StatsType
    END
)"
            };
            return scripts;
        }
    }
}
