using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DorbeVex.Client.Library.Core.Delete;
using DorbeVex.Client.Library.Core.FileLevelReport;
using DorbeVex.Client.Library.Core.FileTree;
using VALSAFEN.Client.Core.Engines.Backup.FileSet;
using Xunit;

namespace VALSAFEN.Tests
{
    // 066 older core (issue 14): the file tree, the file-level report and the protect-history
    // update that a change of the backup set makes.
    public class CoreLibraryTests
    {
        [Fact]
        public void FileTreeIsBuiltFromPathsCountedAndPrinted()
        {
            char s = Path.DirectorySeparatorChar;
            var tree = new Filetree();
            tree.AddFile("C:" + s + "Docs" + s + "a.txt");
            tree.AddFile("C:" + s + "Docs" + s + "Sub" + s + "b.txt");
            tree.AddFolder("C:" + s + "Empty");
            tree.AddFile("C:" + s + "docs" + s + "A.TXT"); // names match without regard to case

            var counter = new FileFolderCounter();
            foreach (var root in tree.Roots)
                root.Traverse(counter);
            var printed = new StringWriter();
            new FiletreePrinter(printed).Print(tree);

            Assert.Equal(2, counter.TotalFilesCount);
            Assert.Equal(4, counter.TotalFoldersCount);
            string[] lines = printed.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("C:", lines[0]);
            Assert.Contains("+--Docs", lines);
            Assert.Contains(lines, l => l.Trim().EndsWith("+--b.txt") && l.StartsWith("|"));
        }

        [Fact]
        public void FileLevelReportIsWrittenHeaderFirstThenTheBackedUpFiles()
        {
            string folder = Path.Combine(Path.GetTempPath(), "flr-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string report = Path.Combine(folder, "report.csv");
            var writer = new FileLevelReportWriter();
            var entries = new List<CsvFileEntry>
            {
                new CsvFileEntry(Path.Combine(folder, "a.txt"), 10, new DateTime(2026, 1, 2, 3, 4, 5), "OK", string.Empty),
                new CsvFileEntry(Path.Combine(folder, "b.txt"), 20, new DateTime(2026, 1, 2, 3, 4, 6), "ERROR", "locked"),
            };

            writer.WriteHeader(report);
            var written = writer.Write(report, entries);

            Assert.Equal(entries, written);
            string[] lines = File.ReadAllLines(report);
            Assert.Equal(3, lines.Length);
            Assert.Equal(CsvFileEntry.GetHeader(), lines[0]);
            Assert.StartsWith("\"" + Path.Combine(folder, "b.txt") + "\"", lines[2]);
            Assert.EndsWith("ERROR" + System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator + "locked", lines[2]);
            // A report that cannot be written gives back no rows instead of throwing.
            Assert.Empty(writer.Write(Path.Combine(folder, "missing", "r.csv"), entries));
        }

        [Fact]
        public void BackupSetChangeRemovesDroppedPathsAndSkipsThoseStillIncludedBelowThem()
        {
            char s = Path.DirectorySeparatorChar;
            string docs = "C:" + s + "Docs", keep = docs + s + "Keep", music = "C:" + s + "Music", old = music + s + "Old";
            var before = new Fileset();
            before.IncludeFolder(docs, false);
            before.IncludeFolder(music, false);
            var after = new Fileset();
            after.IncludeFolder(keep, false);
            after.IncludeFolder(music, false);
            after.Exclude(old);

            var update = new ProtectHistoryUpdate(before, after);

            Assert.Equal(new[] { docs, old }, update.ToRemove);
            Assert.Equal(new[] { keep }, update.ToSkip);
        }
    }
}
