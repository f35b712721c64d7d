using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zip;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Engine;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl;
using Xunit;

namespace VALSAFEN.Tests
{
    // The backup set filter, the local backup to a folder (one zip copy per file) and
    // its restore, and the backup statistics.
    public class ClientBackupTests
    {
        // Each file of a backup set folder is copied into the local backup folder as a zip of one
        // entry, and a local restore unzips it back to the same bytes.
        [Fact]
        public void LocalBackupOfAFolderTreeIsReadBack()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            try
            {
                var source = Directory.CreateDirectory(Path.Combine(dir.FullName, "source"));
                var target = Directory.CreateDirectory(Path.Combine(dir.FullName, "localbackup"));
                var restore = Path.Combine(dir.FullName, "restore");
                File.WriteAllText(Path.Combine(source.FullName, "a.txt"), "abc");
                Directory.CreateDirectory(Path.Combine(source.FullName, "sub"));
                File.WriteAllBytes(Path.Combine(source.FullName, "sub", "b.bin"), Enumerable.Range(0, 300000).Select(i => (byte)(i % 7)).ToArray());

                var units = new BackupsetFolder(source.FullName).Enumerate().ToArray();
                foreach (var unit in units)
                {
                    var name = Path.GetFileName(unit.Path());
                    LocalFileUploader.UploadFileLocally(name, unit, Path.Combine(target.FullName, name + ".zip"), CancellationToken.None);
                }

                Assert.Equal(new[] { "a.txt.zip", "b.bin.zip" }, target.GetFiles().Select(f => f.Name).OrderBy(n => n));
                Assert.True(ZipFile.IsZipFile(Path.Combine(target.FullName, "b.bin.zip")));
                foreach (var archive in target.GetFiles())
                {
                    LocalFileDownloader.RecoverFile(archive.FullName, restore, CancellationToken.None);
                }

                Assert.Equal("abc", File.ReadAllText(Path.Combine(restore, "a.txt")));
                Assert.Equal(File.ReadAllBytes(Path.Combine(source.FullName, "sub", "b.bin")), File.ReadAllBytes(Path.Combine(restore, "b.bin")));
            }
            finally
            {
                dir.Delete(true);
            }
        }

        // A cancelled copy leaves no partial archive behind in the local backup folder.
        [Fact]
        public void CancelledLocalCopyLeavesNoArchive()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            try
            {
                var file = Path.Combine(dir.FullName, "a.txt");
                File.WriteAllText(file, "abc");
                var unit = new BackupsetFolder(dir.FullName).Enumerate().Single();
                var archive = Path.Combine(dir.FullName, "a.txt.zip");

                Assert.Throws<OperationCanceledException>(() => LocalFileUploader.UploadFileLocally("a.txt", unit, archive, new CancellationToken(true)));
                Assert.False(File.Exists(archive));
            }
            finally
            {
                dir.Delete(true);
            }
        }

        private static ProtectRecord Record(string path, long size, long compressed = 0)
        {
            return new ProtectRecord(path, DateTime.UtcNow, "hash", size, DateTime.UtcNow, null, null, null, null) { CompressedFileSize = compressed };
        }

        // The file events of a session, as the statistics listen to them: protected, unchanged, skipped and failed
        // files are counted and sized, and failures with the same message on different files form
        // one group.
        [Fact]
        public void StatisticsCountTheFileEventsOfASession()
        {
            var statistics = new BackupStatistics(CancellationToken.None);
            IFileEventListener events = statistics;

            events.OnProtected(Record(@"C:\a.txt", 100, 40));
            events.OnProtected(Record(@"C:\b.txt", 50));
            events.OnUnchanged(Record(@"C:\c.txt", 7));
            events.OnSkipped(@"C:\d.txt");
            events.OnFailed(@"C:\e.txt", new IOException(@"Access to C:\e.txt is denied"));
            events.OnFailed(@"C:\f.txt", new IOException(@"Access to C:\f.txt is denied"));

            Assert.Equal(6, statistics.TotalCount);
            Assert.Equal(5, statistics.TotalProcessedCount);
            Assert.Equal(2u, statistics.TotalProtectedCount);
            Assert.Equal(157, statistics.TotalSizeProcessed);
            IBackupStatistics summary = statistics;
            Assert.Equal(2, summary.FilesTransfered.TotalCount);
            Assert.Equal(40, summary.FilesTransfered.TotalSize);
            Assert.Equal(1, summary.FilesSkipped.TotalCount);
            var group = Assert.Single(statistics.GetFails());
            Assert.Equal(new[] { @"C:\e.txt", @"C:\f.txt" }, group.Value);
        }

        // A failed backup sums up its error with the inner causes; after a cancel, failures are
        // not counted and the summary says the backup was cancelled.
        [Fact]
        public void StatisticsSummaryOfFailedAndCancelledBackups()
        {
            var failed = new BackupStatistics(CancellationToken.None);
            failed.SetCompleted(new InvalidOperationException("Upload failed", new IOException("Disk full")));
            Assert.True(failed.IsFailed);
            Assert.Equal("Upload failed" + Environment.NewLine + "Disk full", ((IBackupStatistics)failed).Summary);

            var cancelled = new BackupStatistics(new CancellationToken(true));
            ((IFileErrorListener)cancelled).OnFailed(@"C:\a.txt", new IOException("x"));
            cancelled.SetCompleted(new InvalidOperationException("Upload failed"));
            Assert.Equal(0u, cancelled.TotalFailedCount);
            Assert.False(cancelled.IsFailed);
            Assert.Equal("Backup was cancelled.", ((IBackupStatistics)cancelled).Summary);
        }

        private static string Write(string path, int size, DateTime? modifiedUtc = null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[size]);
            if (modifiedUtc.HasValue) { File.SetLastWriteTimeUtc(path, modifiedUtc.Value); }
            return path;
        }

        // A backup set chosen from a folder on disk: its files pass the set filter unless their
        // name or folder matches an exclusion wildcard or they are smaller or older than the
        // limits; a folder the set leaves out is not backed up.
        [Fact]
        public void BackupSetFromAFolderKeepsWhatTheFilterAllows()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                Write(Path.Combine(dir, "report.doc"), 4096);
                Write(Path.Combine(dir, "sub", "photo.jpg"), 2048);
                Write(Path.Combine(dir, "scratch.tmp"), 4096);
                Write(Path.Combine(dir, "tiny.txt"), 10);
                Write(Path.Combine(dir, "old.doc"), 4096, new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                Write(Path.Combine(dir, "build", "out.bin"), 4096);
                var filter = new OnlineBackupFilter(new FilterSettings
                {
                    ExcludeFilterEnabled = true,
                    ExcludeFilesFilter = "*.tmp",
                    ExcludeFoldersFilter = Path.Combine(dir, "bui*"),
                    ExcludeFilesSmallerThanKbEnabled = true,
                    ExcludeFilesSmallerThanKb = 1,
                    ExcludeFilesOlderThanDateTicksEnabled = true,
                    ExcludeFilesOlderThanDateTicks = new DateTime(2010, 1, 1).Ticks,
                }, new[] { Path.Combine(dir, "left") });

                var chosen = new BackupsetFolder(dir).Enumerate().Where(filter.CanBackupUnit).Select(u => u.Path().Substring(dir.Length + 1));

                Assert.Equal(new[] { "report.doc", Path.Combine("sub", "photo.jpg") }, chosen.OrderBy(p => p));
                Assert.False(filter.CanBackupFolder(Path.Combine(dir, "left")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // With both filters on, the include filter wins: only files whose names match it pass,
        // and folders outside its folder list are still walked.
        [Fact]
        public void IncludeFilterWinsOverExcludeFilter()
        {
            var filter = new OnlineBackupFilter(new FilterSettings
            {
                IncludeFilterEnabled = true,
                IncludeFilesFilter = "*.doc;*.xls",
                ExcludeFilterEnabled = true,
                ExcludeFilesFilter = "*.doc",
            });

            Assert.True(filter.CanBackupFile(Path.Combine("/data", "a.DOC")));
            Assert.False(filter.CanBackupFile(Path.Combine("/data", "a.txt")));
            Assert.True(filter.CanBackupFolder(Path.Combine("/data", "any")));
        }
    }
}
