using System;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.ImagestreamPolicy;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Shedule;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using Xunit;

namespace VALSAFEN.Tests
{
    // The SQL Server database's choice between a full and an incremental backup
    // (from the dates it knows and the history the server reports) and its retention rule; an
    // image-stream folder read from the server's settings, with its retention and schedule.
    public class ClientServerBackupTests
    {
        // The server's backup history as SMO would read it from msdb.
        private sealed class ServerHistory : IMsSqlDatabaseHelper
        {
            public DateTime Full;
            public DateTime Incremental;

            public DateTime GetLastBackupTime(ServerDatabase database, bool fullDatabaseBackupOnly)
            {
                return fullDatabaseBackupOnly ? Full : Incremental;
            }
        }

        private static MsSqlDatabase Database(ServerHistory history, DateTime knownFull, DateTime knownIncremental)
        {
            var server = new ServerUnit(@"HOST\SQLEXPRESS", true);
            var db = new MsSqlDatabase("Sales", "Sales", 30, 2, history)
            {
                ScheduleType = ScheduleTypes.Incremental,
                FullBackupDateKnown = knownFull,
                IncrementalBackupDateKnown = knownIncremental
            };
            server.Add(db);
            return db;
        }

        // A database on a named instance whose last backup is the client's own takes an
        // incremental once the incremental period has passed; when the server reports a newer
        // backup made by another program, the chain is broken and a full is taken.
        [Fact]
        public void SqlDatabaseTakesAFullWhenAnotherProgramBackedItUp()
        {
            var full = DateTime.Now.AddDays(-10);
            var incremental = DateTime.Now.AddDays(-3);
            var history = new ServerHistory { Full = full, Incremental = incremental };
            var db = Database(history, full, incremental);

            Assert.False(db.IsFullBackup(BackupType.MsSql));
            Assert.True(db.IsIncremental(BackupType.MsSql));
            Assert.True(db.IsBackupRequired(BackupType.MsSql));

            history.Incremental = DateTime.Now.AddHours(-1);
            Assert.True(db.IsFullBackup(BackupType.MsSql));
            Assert.False(db.IsIncremental(BackupType.MsSql));
        }

        [Fact]
        public void FullBackupRules()
        {
            var recent = DateTime.Now.AddDays(-1);

            // Nothing known yet: the chain starts with a full.
            Assert.True(Database(new ServerHistory(), default(DateTime), default(DateTime)).IsFullBackup(BackupType.MsSql));

            // A forced run is always a full.
            var forced = Database(new ServerHistory { Full = recent }, recent, recent);
            forced.ScheduleType = ScheduleTypes.Forced;
            Assert.True(forced.IsFullBackup(BackupType.MsSql));

            // The full period counts only for the old scheduler task.
            var old = DateTime.Now.AddDays(-31);
            var oldTask = Database(new ServerHistory { Full = old }, old, default(DateTime));
            Assert.False(oldTask.IsFullBackup(BackupType.MsSql));
            oldTask.ScheduleType = ScheduleTypes.OldSchedulerTask;
            Assert.True(oldTask.IsFullBackup(BackupType.MsSql));

            // Inside the incremental period nothing is due, unless a log-only run is asked for.
            var upToDate = Database(new ServerHistory { Full = recent }, recent, default(DateTime));
            Assert.False(upToDate.IsBackupRequired(BackupType.MsSql));
            Assert.True(upToDate.IsBackupRequired(BackupType.TNLogOnly));
        }

        [Fact]
        public void IncrementalPeriodMustFitInTheFullPeriod()
        {
            var db = new MsSqlDatabase("Sales", "Sales", 7, 7, new ServerHistory());
            Assert.Throws<ArgumentException>(() => db.IncBackupEvery = 8);
            Assert.Throws<ArgumentException>(() => db.IncBackupEvery = 0);
            Assert.Throws<ArgumentException>(() => db.FullBackupEvery = 0);
        }

        [Fact]
        public void RetentionAppliesWithAnAgeLimitOrKeepLatest()
        {
            var db = new MsSqlDatabase("Sales", "Sales", 30, 2, new ServerHistory());
            Assert.True(db.CanRetent());

            db.RetentionPolicyDays = 0;
            Assert.False(db.CanRetent());

            db.RetentionPolicyKeepLatest = true;
            Assert.True(db.CanRetent());

            db.RetentionPolicyEnabled = false;
            Assert.False(db.CanRetent());
        }

        // A folder of the server's image-stream settings becomes the folder unit the backup runs:
        // its policy, its local and cloud retention (a negative local one reads 0, a missing cloud
        // one at least a day) and its own schedule.
        [Fact]
        public void ImageStreamFolderFromTheServerSettings()
        {
            var start = DateTime.Today.AddHours(22);
            var folder = new ImageStreamFolder
            {
                FolderPath = @"\\nas\share\Projects",
                FolderFriendlyName = "Projects",
                RetentionPolicyTypeId = 4,
                TimeLimitedBackupDays = -5,
                CloudDeleteOlderThanDays = null,
                SkipFilesModifiedDays = 3,
                CloudForWholeHierarchy = false,
                BackupSchedule = new BackupSchedule { ScheduleTypeId = 2, StartTime = start }
            };

            var unit = ImageStreamFolderUnit.FromImageStreamFolder(folder);

            Assert.Equal(ImageStreamPolicyType.TimeLimitedBackup, unit.PolicyType);
            Assert.Equal(0, unit.RetentionDays);
            Assert.Equal(1, unit.CloudRetentionDays);
            Assert.True(unit.UseBackupWithinDays);
            Assert.Equal(3, unit.BackupWithinDays);
            Assert.False(unit.IncludeSubfolders);
            Assert.Equal(folder.PathHashId, unit.FolderId);
            var daily = Assert.IsType<TaskTimeDaily>(unit.Schedule);
            Assert.Equal(start.TimeOfDay, daily.StartTime.TimeOfDay);
        }
    }
}
