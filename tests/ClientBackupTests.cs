using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zip;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl;
using Xunit;

namespace VALSAFEN.Tests
{
    // 045 chunk D: the local backup to a folder, one zip copy per file, and its restore.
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
    }
}
