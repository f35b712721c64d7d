using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using DorbeVex.Client.Library.Core.Delete;
using DorbeVex.Client.Library.Core.FileLevelReport;
using DorbeVex.Client.Library.Core.FileTree;
using DorbeVex.Client.Library.Core.Recovery;
using DorbeVex.Client.Library.UI;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Backup.FileSet;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;
using RecoveryItemsReader = VALSAFEN.Client.Core.Engines.Recovery.RecoveryItemsReader;

namespace VALSAFEN.Tests
{
    // 066 older core: a restore started by the recovery view's RecoveryStarter, the
    // file tree, the file-level report and the protect-history update that a change of the backup
    // set makes.
    public class CoreLibraryTests
    {
        // The recovery view hands its chosen units to RecoveryStarter, which opens the progress
        // window on its own thread and restores the files into the chosen folder.
        [Fact]
        public void RecoveryStarterRestoresTheChosenFilesUnderItsProgressWindow()
        {
            string folder = Path.Combine(Path.GetTempPath(), "rcs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var standIn = new StandIn(Path.Combine(folder, "server"), 8780))
            {
                var account = RestoreTests.SignInWithBackedUpFile(standIn, folder, "rosa", out byte[] content);
                RecoveryService.Get(account, new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, account.Login).NewRecoverDatabase())
                    .StartRefresh(WS.Binding).Wait();
                var reader = new RecoveryItemsReader();
                var item = reader.GetRecoveryItems(account, "PC1" + Path.DirectorySeparatorChar + "docs", null, true)
                    .OfType<RecoveryDirectoryContract>().Single().Children.OfType<RecoveryFileContract>().Single();
                item.Path = item.Path.Replace('\\', Path.DirectorySeparatorChar);
                var units = reader.GetDataUnits(account, new RecoveryItemContract[] { item });
                string target = Path.Combine(folder, "restored");
                Directory.CreateDirectory(target);
                var context = new RecoveryContext(units, account, target, units.Sum(u => u.Size), false);

                RecoveryStarter.StartRecoverFiles(context);

                // The window refuses to close (it minimizes) while the restore runs, so it closes
                // only once the restore has finished.
                FrmRecovery window = null;
                for (int i = 0; i < 300 && (window == null || !window.IsDisposed); i++)
                {
                    Thread.Sleep(200);
                    window = window ?? Application.OpenForms.OfType<FrmRecovery>().SingleOrDefault();
                    if (window != null && window.IsHandleCreated && !window.IsDisposed)
                        window.Invoke(new Action(window.Close));
                }
                Assert.True(window.IsDisposed);
                Assert.Equal(content, File.ReadAllBytes(Directory.GetFiles(target, "a.txt", SearchOption.AllDirectories).Single()));
            }
        }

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
