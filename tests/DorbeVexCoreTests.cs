using System;
using System.Collections.Generic;
using DorbeVex.Client.Library.Core.Enumerators;
using DorbeVex.Client.Library.Core.FileSystem;
using DorbeVex.Library.Core;
using DorbeVex.Library.FileSystem.Enumerators;
using DorbeVex.ObraLio.Transfer;
using Xunit;
using CoreDirectory = DorbeVex.Library.Core.Directory;
using CoreFile = DorbeVex.Library.Core.File;
using CorePath = DorbeVex.Library.Core.Path;
using CoreSystem = DorbeVex.Library.Core.System;

namespace VALSAFEN.Tests
{
    // 066: the node tree that the recovery browser shows (machine, volume, folders, files),
    // built from the backed-up paths and walked by kind.
    public class DorbeVexCoreTests
    {
        private static CoreSystem NewMachine(out Volume volume)
        {
            var storage = new NullStorage();
            var machine = new CoreSystem("PC", storage);
            volume = (Volume)machine.Add(new Volume("C:", storage));
            return machine;
        }

        [Fact]
        public void RecoveryTreeIsBuiltFromPathsAndWalkedByKind()
        {
            Volume volume;
            var machine = NewMachine(out volume);
            var a = new CorePath(machine, @"PC\C:\Docs\a.txt").Create();
            var b = new CorePath(machine, @"PC\C:\Docs\Sub\b.txt").Create();
            a.Size = 10;
            b.Size = 5;

            Assert.IsType<CoreFile>(a);
            Assert.Equal(@"PC\C:\Docs\a.txt", a.Path);
            Assert.Same(b, volume.Find(@"PC\C:\Docs\Sub\b.txt"));
            Assert.Null(machine.Find(@"PC\C:\Docs\missing.txt"));

            var separator = new NodeSeparator();
            machine.EnumerateWith(separator);
            Assert.Single(separator.Systems);
            Assert.Same(volume, Assert.Single(separator.Volumes));
            Assert.Equal(2, separator.Dirs.Count);
            Assert.Equal(2, separator.Files.Count);

            var sizes = new SizeCalculator();
            machine.EnumerateWith(sizes);
            Assert.Equal(15UL, sizes.Size);
            Assert.Equal(2, sizes.FilesTotal);
        }

        // Ticking a file marks its folder mixed until every sibling agrees; ticking a folder sets its
        // whole subtree; null cannot be forced and stores true.
        [Fact]
        public void CheckStateSpreadsUpAndDown()
        {
            Volume volume;
            var machine = NewMachine(out volume);
            var a = new CorePath(machine, @"PC\C:\Docs\a.txt").Create();
            var b = new CorePath(machine, @"PC\C:\Docs\b.txt").Create();
            var docs = a.Parent;

            a.IsChecked = true;
            Assert.Null(docs.IsChecked);
            Assert.Null(machine.IsChecked);

            b.IsChecked = true;
            Assert.True(docs.IsChecked);
            Assert.True(volume.IsChecked);
            Assert.True(machine.IsChecked);

            docs.IsChecked = false;
            Assert.False(a.IsChecked);
            Assert.False(b.IsChecked);
            Assert.False(machine.IsChecked);

            a.IsChecked = null;
            Assert.True(a.IsChecked);
        }

        // Names in a folder collide without regard to case; Contains also asks for the same kind.
        [Fact]
        public void ChildNamesCollideWithoutRegardToCase()
        {
            var folder = new CoreDirectory("Docs", new NullStorage());
            folder.Add(new CoreFile("A.txt"));

            Assert.ThrowsAny<Exception>(() => folder.Add(new CoreFile("a.TXT")));
            Assert.True(folder.Contains(new CoreFile("a.txt")));
            Assert.False(folder.Contains(new CoreDirectory("a.txt")));
            Assert.NotNull(folder["a.TXT"]);
        }

        // Restore paths are cut relative to a strict ancestor; anything else is refused.
        [Fact]
        public void RelativePathsNeedAStrictAncestor()
        {
            Volume volume;
            var machine = NewMachine(out volume);
            var a = new CorePath(machine, @"PC\C:\Docs\a.txt").Create();

            Assert.Equal(@"Docs\a.txt", a.RelativePathTo(volume));
            Assert.Same(machine, a.TopParent(0));
            Assert.Same(volume, a.TopParent(1));
            Assert.Same(machine, a.TopParent(9));
            Assert.False(a.IsRootOf(a));
            Assert.Throws<ArgumentException>(() => volume.RelativePathTo(a));
            Assert.Throws<ArgumentException>(() => volume.RelativePathTo(volume));
        }

        // The recovery browser's history: after going up a level, Back returns to the folder left.
        [Fact]
        public void GoBackAfterLevelUpReturnsToTheFolderLeft()
        {
            var storage = new EmptyStorage();
            var docs = storage.Add(new CoreDirectory("Docs", storage));
            var sub = docs.Add(new CoreDirectory("Sub", storage));
            var explorer = new Explorer(storage);
            explorer.Explore(docs);
            explorer.Explore(sub);

            explorer.LevelUp();
            Assert.Same(docs, explorer.CurrentNode);
            explorer.GoBack();
            Assert.Same(sub, explorer.CurrentNode);
        }

        private sealed class EmptyStorage : Storage
        {
            public EmptyStorage() : base(new NodeFactoryImpl()) { }
            public override IEnumerable<Node> Get(Node parent) => new Node[0];
            public override IEnumerable<Node> GetFiles(Node parent) => new Node[0];
            public override IEnumerable<Node> GetDirectories(Node parent) => new Node[0];
            public override bool Exists(Node node) => true;
            public override ulong SizeOf(Node node) => 0;
            public override void OnDirectory(Node directory) { }
            public override void OnFile(Node file) { }
            public override void OnSystem(Node system) { }
            public override void OnVolume(Volume volume) { }
            public override void OnStorage(Node storage) { }
            public override bool Break => false;
            public override void Refresh(Node node) { }
            public override List<NodeVersion> GetVersions(Node node) => new List<NodeVersion>();
            public override Node Search(SearchRequest searchRequest) => null;
            protected override Node Clone() => this;
        }

        // Versions come with server ids ("FDLIST<n>", "DELT<n>"); a version is taken only by the node
        // whose path it was made for.
        [Fact]
        public void VersionMustBelongToTheNode()
        {
            Volume volume;
            var machine = NewMachine(out volume);
            var a = new CorePath(machine, @"PC\C:\a.txt").Create();
            var b = new CorePath(machine, @"PC\C:\b.txt").Create();

            var version = new NodeVersion(a, "FDLIST42", "DELT0", DateTime.UtcNow, 0);
            a.CurrentVersion = version;
            Assert.Same(version, a.CurrentVersion);
            Assert.Equal("< 1.00 KB", version.SizeString());
            Assert.Throws<ArgumentException>(() => b.CurrentVersion = version);
            Assert.ThrowsAny<ArgumentException>(() => new NodeVersion(a, "FILE-1", "DELT0", DateTime.UtcNow, 0));
        }

        // 066 ObraLio: the upload chunk size a backup session sends with. It doubles after five
        // successes in a row, halves on a failure, never grows past its ceiling, and is not grown
        // back into a size that failed thirty times without a success between.
        [Fact]
        public void UploadChunkSizeFollowsSuccessesAndFailures()
        {
            var batcher = new ExponentialGrowthBatcher(ceiling: 512, floor: 64, start: 128);
            for (var i = 0; i < Batcher.SucceedLimit; i++)
                batcher.Succeed();
            Assert.Equal(256, batcher.PacketSize);

            batcher.Failed();
            Assert.Equal(128, batcher.PacketSize);

            for (var i = 0; i < 2 * Batcher.SucceedLimit; i++)
                batcher.Succeed();
            Assert.Equal(512, batcher.PacketSize);
            for (var i = 0; i < Batcher.SucceedLimit; i++)
                batcher.Succeed();
            Assert.Equal(512, batcher.PacketSize);

            var stuck = new ExponentialGrowthBatcher(ceiling: 512, floor: 64, start: 128);
            for (var round = 0; round < Batcher.FailsLimit; round++)
            {
                for (var i = 0; i < Batcher.SucceedLimit; i++)
                    stuck.Succeed();
                Assert.Equal(256, stuck.PacketSize);
                stuck.Failed();
            }
            for (var i = 0; i < Batcher.SucceedLimit; i++)
                stuck.Succeed();
            Assert.Equal(128, stuck.PacketSize);
            Assert.Throws<ArgumentException>(() => new ExponentialGrowthBatcher(ceiling: 512, floor: 64, start: 32));
        }
    }
}
