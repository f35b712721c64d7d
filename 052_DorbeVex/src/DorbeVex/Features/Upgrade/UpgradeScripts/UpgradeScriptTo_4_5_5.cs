/*
 * Upgrades stored data to version 4.5.5 with two fixed lists of SQL statements, which RunImpl
 * sends first to MdbConfig and then to MdbProtect. The config list sets Task rows of type 3 to
 * type 1. It then rebuilds Task, TaskItem and TaskProtectItem by copying each into its __V2 table,
 * dropping the original and renaming the copy into its place. The protect list rewrites text
 * columns of history and statistics tables in place. The class keeps no state between calls, and
 * each getter builds a new array.
 */
using System;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    /// <summary>
    /// Version 4.5.5:
    ///   Task Type: Change old TaskType Backup3 to the new TaskType Backup
    /// </summary>
    class UpgradeScriptTo_4_5_5 : UpgradeScript
    {
        public UpgradeScriptTo_4_5_5(UpgradeCommandLine commandLine)
            : base(commandLine)
        { }

        protected override Version Version
        {
            get { return new Version(4, 5, 5); }
        }

        protected override void RunImpl()
        {
            // MdbConfig runs first and MdbProtect second. Neither list reads a table that the
            // other list writes, so no data passes from one to the other.
            MdbConfig.ExecuteNonQuery(GetSqlScripts());
            MdbProtect.ExecuteNonQuery(GetProtectSqlScripts());
        }

        string[] GetSqlScripts()
        {
            // The statements are listed in the order they depend on. The TaskType update comes
            // before the Task copy so that the copy carries the new value. Each INSERT ... SELECT
            // has no column list, so its selected columns must match the __V2 table's columns by
            // position. Each copy must finish before its DROP TABLE or the rows are lost. Each
            // RENAME must follow its DROP, because the old name is taken until then.
            var scripts = new string[]
            {
                "UPDATE Task SET TaskType=1 WHERE TaskType=3",
                @"
INSERT INTO Task__V2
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
       TaskType
FROM Task
",
                "DROP TABLE Task",
                "ALTER TABLE Task__V2 RENAME TO Task",
                @"
INSERT INTO TaskItem__V2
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
                @"
INSERT INTO TaskProtectItem__V2
SELECT   Id,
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

        string[] GetProtectSqlScripts()
        {
            // Each element holds two UPDATE statements joined by a semicolon. Every CASE maps each
            // listed name to itself and keeps unlisted values through ELSE, except in TaskHistory.
            // There 'Backup3' alone is renamed, and 'Warning', 'wARNING' and 'wARNing' become
            // 'WARNING'. For example, a row holding 'Backup3' with LogLevel 'Warning' ends as
            // 'Backup' with 'WARNING'.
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
                    WHEN 'Backup3' THEN 'Backup'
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
