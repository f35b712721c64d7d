using System;
using System.IO;
using System.Linq;
using System.Threading;
using Ionic.Zip;
using VALSAFEN.BlockHashDelta;
using VALSAFEN.BlockHashDelta.Exceptions;
using VALSAFEN.Client.Core.Engine;
using VALSAFEN.Client.Core.Engine.Chunks;
using VALSAFEN.Client.Core.Engine.Filters;
using VALSAFEN.Client.Core.Upload;
using Xunit;
using SmartScan = DorbeVex.Library.FileSystem.SmartScanner;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter;
using BatchFileEnumerator = VALSAFEN.Client.Core.Engines.Backup.Enumerators.FileEnumerator;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Tests
{
    // The file and folder backup engine (filters, packing small files for upload).
    public class BackupEngineTests
    {
        private static FileEntry File(string path, long length = 10, DateTime? modifiedUtc = null)
        {
            return new FileEntry(path, length, modifiedUtc ?? DateTime.UtcNow, FileAttributes.Normal);
        }

        private static FileEntry Folder(string path)
        {
            return new FileEntry(path, 0, DateTime.UtcNow, FileAttributes.Directory);
        }

        // Small files go into chunks of the dispenser's size; a closed chunk is zipped as stored
        // entries for one upload, and after Quit the last partial chunk comes out, then nothing.
        [Fact]
        public void SmallFilesArePackedIntoChunksAndZipped()
        {
            var builder = new ChunkBuilder<string>(new ConstantSizeChunkDispenser(10), CancellationToken.None);
            builder.AddFile("a.txt", new byte[] { 1, 2, 3, 4 });
            builder.AddFile("b.txt", new byte[] { 5, 6, 7, 8, 9, 10 });
            builder.AddFile("c.txt", new byte[] { 11 });
            builder.AddFile("big.bin", new byte[25]);
            builder.Quit();

            var first = builder.GetChunk();
            Assert.Equal(new[] { "a.txt", "b.txt" }, first.Packets.Select(p => p.Info));
            Assert.Equal(10, first.Lenght);
            Assert.False(first.TryAddPacket("late.txt", new byte[1], int.MaxValue));

            using (var zip = ZipFile.Read(new MemoryStream(first.MakePacketContent(name => name))))
            {
                Assert.Equal(new[] { "a.txt", "b.txt" }, zip.Entries.Select(e => e.FileName));
                var content = new MemoryStream();
                zip["b.txt"].Extract(content);
                Assert.Equal(new byte[] { 5, 6, 7, 8, 9, 10 }, content.ToArray());
            }

            Assert.Equal(new[] { "c.txt" }, builder.GetChunk().Packets.Select(p => p.Info));
            Assert.Equal(new[] { "big.bin" }, builder.GetChunk().Packets.Select(p => p.Info));
            Assert.Null(builder.GetChunk());
        }

        // The block-hash delta as backup makes it (hashes of the last version, 4096-byte blocks)
        // and restore applies it to the last version's bytes: unchanged blocks are copied, changed
        // and added ones travel in the delta.
        [Fact]
        public void BlockHashDeltaRebuildsTheNewVersion()
        {
            var random = new Random(7);
            var oldVersion = new byte[3 * 4096 + 100];
            random.NextBytes(oldVersion);
            var newVersion = (byte[])oldVersion.Clone();
            newVersion[4096 + 5] ^= 0xFF;
            Array.Resize(ref newVersion, newVersion.Length + 5000);

            var baseLine = new MemoryStream();
            new BlockHashWriter(new Crc32CHashCalculator()).WriteBlockHash(new BlockReader(new MemoryStream(oldVersion), 4096), baseLine);
            baseLine.Position = 0;
            var hashes = new BlockHashReader(baseLine);
            Assert.Equal(oldVersion.Length, hashes.SourceLength);
            Assert.True(hashes.CheckForIntegrity());

            var delta = new MemoryStream();
            new BlockHashDeltaWriter().WriteDelta(hashes, new BlockReader(new MemoryStream(newVersion), 4096),
                new BlockHashWriter(new Crc32CHashCalculator()), delta, new MemoryStream());
            Assert.True(delta.Length < newVersion.Length - 4096);

            var rebuilt = new MemoryStream();
            new BlockHashDeltaReadStream(new MemoryStream(oldVersion), new MemoryStream(delta.ToArray())).CopyTo(rebuilt);
            Assert.Equal(newVersion, rebuilt.ToArray());

            Assert.Throws<InvalidFileFormatException>(() => new BlockHashDeltaReadStream(new MemoryStream(oldVersion), new MemoryStream(new byte[16])));
            var damaged = baseLine.ToArray();
            damaged[30] ^= 1;
            Assert.False(new BlockHashReader(new MemoryStream(damaged)).CheckForIntegrity());
        }

        // The wildcard rules of the set's exclusions: '*' runs across folders, '?' is one
        // character, a pattern without a leading '*' is anchored, and case counts unless asked.
        [Fact]
        public void WildcardExclusionsMatchWholePaths()
        {
            var filter = new FilterByWildcard();
            filter.AddWildcard(@"*\Thumbs.db");
            filter.AddWildcard(@"?:\PerfLogs");
            filter.AddWildcard(@"*\ntuser.*", true);

            Assert.True(filter.SatisfiedWith(File(@"C:\Users\me\Pictures\Thumbs.db")));
            Assert.False(filter.SatisfiedWith(File(@"C:\Users\me\Pictures\thumbs.db")));
            Assert.True(filter.SatisfiedWith(Folder(@"D:\PerfLogs")));
            Assert.False(filter.SatisfiedWith(Folder(@"D:\Data\PerfLogs")));
            Assert.True(filter.SatisfiedWith(File(@"C:\Users\me\NTUSER.DAT")));
            Assert.False(filter.SatisfiedWith(File(@"C:\Users\me\Documents\a.doc")));

            Assert.True(new WildcardMatcher("*.log").IsMatch("a.b.log"));
            Assert.True(new WildcardMatcher("abc*").IsMatch("abc"));
            Assert.True(new WildcardMatcher("abc**").IsMatch("abc"));
            Assert.False(new WildcardMatcher("abc").IsMatch(null));
            Assert.Equal(1, filter.RemoveWildcard(@"*\Thumbs.db"));
            Assert.False(filter.SatisfiedWith(File(@"C:\Users\me\Pictures\Thumbs.db")));
            Assert.Throws<ArgumentNullException>(() => filter.AddWildcard(""));
        }

        // Size and date limits hold both ends and let folders through, so the walk still enters
        // them; an exclusion joined with And/Not drops what it matches.
        [Fact]
        public void SizeAndDateFiltersKeepFoldersAndCombineWithExclusions()
        {
            var size = FilterBySize.InRange(10, 100);
            Assert.True(size.SatisfiedWith(File(@"C:\a", 10)));
            Assert.True(size.SatisfiedWith(File(@"C:\a", 100)));
            Assert.False(size.SatisfiedWith(File(@"C:\a", 101)));
            Assert.True(size.SatisfiedWith(Folder(@"C:\big")));
            Assert.True(FilterBySize.LessThanOrEqual(0).SatisfiedWith(File(@"C:\empty", 0)));
            Assert.Throws<ArgumentOutOfRangeException>(() => FilterBySize.InRange(5, 4));

            var lastWeek = FilterByModifyTime.NotOlderThen(7).Days();
            Assert.True(lastWeek.SatisfiedWith(File(@"C:\new", modifiedUtc: DateTime.UtcNow.AddDays(-2))));
            Assert.False(lastWeek.SatisfiedWith(File(@"C:\old", modifiedUtc: DateTime.UtcNow.AddDays(-8))));
            Assert.True(lastWeek.SatisfiedWith(Folder(@"C:\old")));
            Assert.Throws<ArgumentException>(() => FilterByModifyTime.NotOlderThen(-1));

            var excluded = new FilterByWildcard();
            excluded.AddWildcard("*.tmp");
            var set = size.And(excluded.Not());
            Assert.True(set.SatisfiedWith(File(@"C:\doc.txt", 50)));
            Assert.False(set.SatisfiedWith(File(@"C:\doc.tmp", 50)));
            Assert.False(set.SatisfiedWith(File(@"C:\doc.txt", 500)));
            Assert.True(Filter.By(e => e.Path.EndsWith(".txt")).Or(excluded).SatisfiedWith(File(@"C:\x.tmp")));
        }
    

        // The smart scanner's accumulator filters: extensions match at the end of the name in any
        // case, sizes match between both bounds inclusive (units of 1024), and a lower bound above
        // the upper one is refused.
        [Fact]
        public void SmartScannerFiltersMatchExtensionsAndSizeBounds()
        {
            var extensions = new SmartScan.FilterExtension("doc", "txt");
            Assert.True(extensions.IsMatch("Report.DOC"));
            Assert.False(extensions.IsMatch("doc.pdf"));

            var size = new SmartScan.FilterSize(new FileSize(1, SizeUnit.KB), new FileSize(2, SizeUnit.KB));
            Assert.True(size.IsMatch(1024));
            Assert.True(size.IsMatch(2048));
            Assert.False(size.IsMatch(2049));
            Assert.Throws<ArgumentException>(() => new SmartScan.FilterSize(new FileSize(2, SizeUnit.MB), new FileSize(1, SizeUnit.MB)));
        }

        // Including folders in the scan settings: a folder twice, one below an included folder
        // and a network path are refused with their reasons, a sibling whose name starts with the
        // included folder's is not; found files below a path taken out
        // of the results leave the scanned files.
        [Fact]
        public void SmartScannerSettingsIncludeFoldersAndDropResultsBelowAPath()
        {
            var accumulators = new[] { "Documents", "Images", "Music", "Videos", "Custom" }
                .Select(n => new SmartScannerAccumulator(n) { Enabled = true, FilterFileExtension = new SmartScan.FilterExtension("txt") })
                .ToArray();
            var settings = new SmartScannerSettings(accumulators[0], accumulators[1], accumulators[2], accumulators[3], accumulators[4], new string[0]);

            IncludeResult result;
            Assert.True(settings.TryIncludeDirectory(@"D:\Data", out result));
            Assert.False(settings.TryIncludeDirectory(@"D:\Data", out result));
            Assert.Equal(IncludeResult.AlreadyIncluded, result);
            Assert.False(settings.TryIncludeDirectory(@"D:\Data\Sub", out result));
            Assert.Equal(IncludeResult.SubfolderOfAlreadyIncluded, result);
            Assert.True(settings.TryIncludeDirectory(@"D:\Database", out result));
            Assert.False(settings.TryIncludeDirectory(@"\\server\share", out result));
            Assert.Equal(IncludeResult.InExclusionList, result);

            accumulators[0].Add(new BackupsetFile(@"D:\Data\Old\a.txt"));
            accumulators[0].Add(new BackupsetFile(@"D:\Data\Older\b.txt"));
            settings.ExcludeFromResults(@"D:\Data\Old");
            Assert.Equal(new[] { @"D:\Data\Older\b.txt" }, settings.ScannedFiles.Select(f => f.Path()).ToArray());
        }

        private class FailedPaths : VALSAFEN.Client.Core.Engines.IFileErrorHandler
        {
            public readonly System.Collections.Generic.List<string> Paths = new System.Collections.Generic.List<string>();
            public event EventHandler<VALSAFEN.Client.Core.Engines.FileErrorArgs> UnhandledFileError;
            public void OnFailed(string path, Exception e) { Paths.Add(path); }
        }

        // The backup set is handed out in batches cut by file count or by the number of large
        // files; the image-stream filter leaves out *.log; the totals count what the batches hold,
        // and a folder that cannot be read counts as failed.
        [Fact]
        public void BackupSetFilesComeInBatchesAndTotalsCountThem()
        {
            var root = Path.Combine(Path.GetTempPath(), "enum-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "sub"));
            try
            {
                for (var i = 0; i < 5; i++) System.IO.File.WriteAllBytes(Path.Combine(root, "f" + i + ".txt"), new byte[10]);
                for (var i = 0; i < 2; i++) System.IO.File.WriteAllBytes(Path.Combine(root, "sub", "g" + i + ".txt"), new byte[10]);
                System.IO.File.WriteAllText(Path.Combine(root, "app.log"), "skipped");
                var units = new VALSAFEN.Client.Core.Engines.Domain.DataUnit[] { new BackupsetFolder(root) };
                var filter = new AdvancedFolderBackupFilter(false);

                var byCount = new BatchFileEnumerator(units, filter, null).NextFiles(3, long.MaxValue, int.MaxValue, null, null);
                Assert.Equal(new[] { 3, 3, 1 }, byCount.Select(b => b.Count));

                var byLarge = new BatchFileEnumerator(units, filter, null).NextFiles(100, 10, 2, null, null).ToList();
                Assert.Equal(new[] { 2, 2, 2, 1 }, byLarge.Select(b => b.Count));
                Assert.DoesNotContain(byLarge.SelectMany(b => b), u => u.Path().EndsWith(".log"));

                var missing = Path.Combine(root, "gone");
                var failed = new FailedPaths();
                var totals = new BatchFileEnumerator(units.Concat(new[] { new BackupsetFolder(missing) }), filter, null);
                totals.CalculateTotal(failed);
                Assert.Equal(7, totals.TotalCount);
                Assert.Equal(70, totals.TotalSize);
                Assert.Equal(1, totals.TotalFailedCount);
                Assert.Equal(new[] { missing }, failed.Paths);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

    }
}
