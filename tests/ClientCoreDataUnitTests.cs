using System;
using System.IO;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using Xunit;

namespace VALSAFEN.Tests
{
    // The data-unit tree that backup and restore rest on.
    public class ClientCoreDataUnitTests
    {
        private sealed class Folder : ContainerDataUnit
        {
            public Folder(string name) : base(name) { }
            public override bool Exists() => true;
        }

        private sealed class File : TerminalDataUnit
        {
            private readonly DataUnitVersion[] _versions;
            public File(string name, params DataUnitVersion[] versions) : base(name) { _versions = versions; }
            public override FileAttributes FileAttributes => FileAttributes.Normal;
            public override bool Exists() => true;
            public override DataUnitVersion CurrentVersion { get => _versions[0]; set { } }
            public override DataUnitVersion[] Versions() => _versions;
            public override int VersionsCount => _versions.Length;
        }

        // A backup set folder on disk yields its files, those of subfolders too, under full paths.
        [Fact]
        public void BackupsetFolderEnumeratesFilesOnDisk()
        {
            var dir = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            try
            {
                System.IO.File.WriteAllText(System.IO.Path.Combine(dir.FullName, "a.txt"), "abc");
                Directory.CreateDirectory(System.IO.Path.Combine(dir.FullName, "sub"));
                System.IO.File.WriteAllText(System.IO.Path.Combine(dir.FullName, "sub", "b.txt"), "hello");

                var units = new BackupsetFolder(dir.FullName).Enumerate().ToArray();

                Assert.Equal(new[] { "a.txt", "b.txt" }, units.Select(u => System.IO.Path.GetFileName(u.Path())).OrderBy(n => n));
                Assert.Equal(5, units.Single(u => u.Path().EndsWith("b.txt")).Size);
                Assert.All(units, u => Assert.Equal(-1, u.ID));
            }
            finally
            {
                dir.Delete(true);
            }
        }

        // The restore tree: paths from the system down, lookups relative to a system, the system
        // a unit belongs to, and renames that keep children reachable.
        [Fact]
        public void TreePathsFindAndRename()
        {
            var root = new Root();
            var pc = root.Add(new Folder("PC"));
            var docs = pc.Add(new Folder("C:")).Add(new Folder("Docs"));
            var file = docs.Add(new File("a.TXT"));

            Assert.Equal(@"PC\C:\Docs\a.TXT", file.Path());
            Assert.Equal(@"C:\Docs\a.TXT", file.PathRelative(pc));
            Assert.Same(pc, file.RootRoot());
            Assert.Null(root.RootRoot());
            Assert.Same(file, pc.FindRelativelyToMe("PC/C:/docs/a.txt"));
            Assert.Null(pc.FindRelativelyToMe(@"OTHER\C:\Docs"));
            Assert.Equal("TXT", file.Extension);

            docs.Rename("Papers");
            Assert.Equal(@"PC\C:\Papers\a.TXT", file.Path());
            Assert.Throws<NameCollisionException>(() => docs.Parent().Add(new Folder("PAPERS")));
            Assert.Throws<InvalidTerminalNodeOperationException>(() => file.Add(new File("x")));
        }

        // Checking a unit checks its subtree and its parents when all siblings agree; a
        // disagreeing sibling makes the parents mixed.
        [Fact]
        public void CheckStateSpreadsDownAndUp()
        {
            var root = new Root();
            var docs = root.Add(new Folder("PC")).Add(new Folder("Docs"));
            var a = docs.Add(new File("a"));
            var b = docs.Add(new File("b"));

            docs.IsChecked = true;
            Assert.True(a.IsChecked == true && b.IsChecked == true);

            b.IsChecked = false;
            Assert.Null(docs.IsChecked);
            Assert.Null(docs.Parent().IsChecked);

            a.IsChecked = false;
            Assert.False(docs.IsChecked);
        }

        // A unit on a mapped share is reported under its drive letter; old versions are all but
        // the newest; deleting a folder takes its subtree out of the tree.
        [Fact]
        public void MappingVersionsAndDelete()
        {
            var unc = new File(@"\\srv\share\dir\x.txt");
            Assert.Equal(@"\\srv\share\dir\x.txt", unc.GetMappedPathOrProtectedPath());
            unc.MapTo("Z:", @"\\srv\share");
            Assert.Equal(@"Z:\dir\x.txt", unc.GetMappedPathOrProtectedPath());

            var newest = new DataUnitVersion("FDLIST3", "-1", DateTime.Now, 10);
            var older = new DataUnitVersion("2", "5", DateTime.Now.AddDays(-1), 5);
            Assert.Equal(new[] { older }, new File("f", newest, older).OldVersions());

            var root = new Root();
            var docs = root.Add(new Folder("PC")).Add(new Folder("Docs"));
            var file = docs.Add(new File("a"));
            docs.Delete();
            Assert.Equal(0, root.Children()[0].ChildCount);
            Assert.Null(file.Parent());
        }
    }
}
