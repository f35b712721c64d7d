using System;
using System.IO;
using System.Linq;
using CalnoNo;
using CalnoNo.Domain;
using CalnoNo.TreeView.FSProviders;
using CalnoNo.TaskSheduler;
using CalnoNo.TreeView.RecoveryProviders;
using CalnoNo.TordeTro;
using VALSAFEN.Stubs.ServerStandIn;
using DorbeVex.Library.FileSystem.SmartScanner;
using DorbeVex.Client.Library.Core.TaskScheduler;
using Microsoft.Win32.TaskScheduler;
using TaskService = Microsoft.Win32.TaskScheduler.TaskService;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using Xunit;
using Directory = CalnoNo.Domain.Directory;
using File = CalnoNo.Domain.File;
using Path = System.IO.Path;

namespace VALSAFEN.Tests
{
    // 066 CalnoNo: the old client's media scan, its file counting and the tree's providers.
    public class CalnoNoTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "calnono-" + Guid.NewGuid().ToString("N"));

        public CalnoNoTests()
        {
            System.IO.Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            System.IO.Directory.Delete(_root, true);
        }

        // The media scan of a drive: the files a media's filter matches are kept and counted, and
        // an explicitly protected file is taken out of the results again.
        [Fact]
        public void MediaScanKeepsTheMatchingFilesOfADrive()
        {
            System.IO.File.WriteAllText(Path.Combine(_root, "letter.DOC"), "abc");
            System.IO.File.WriteAllText(Path.Combine(_root, "notes.txt"), "abcdef");
            var documents = new Media("Documents", "doc", "pdf");
            var drive = new Drive(_root);

            documents.AddDrive(drive);
            drive.Scan(new ScanSettings(), new[] { documents.Filter });

            Assert.Equal(new[] { "letter.DOC" }, documents.Files.Select(f => f.Name));
            Assert.Equal(1, documents.FilesCount);

            documents.Remove(_root + @"\letter.DOC");
            Assert.Equal(0, documents.FilesCount);
        }

        // A media filter matches a path by its last extension, in any case; extensions elsewhere
        // in the name, or other extensions, do not match.
        [Fact]
        public void MediaFilterMatchesTheLastExtensionIgnoringCase()
        {
            var filter = new MediaFilter("jpg", "png");
            var folder = new Directory("C:");

            Assert.True(filter.IsMatch(folder.Add(new File("a.jpg", 1))));
            Assert.True(filter.IsMatch(folder.Add(new File("b.PNG", 1))));
            Assert.False(filter.IsMatch(folder.Add(new File("c.jpg.txt", 1))));
            Assert.False(filter.IsMatch(folder.Add(new File("jpg", 1))));
            Assert.Equal("jpg, png", filter.ToString());
        }

        // The file calculator counts files only, all of them without a filter and the matching
        // ones with it; the scan's empty-folder visitor then drops folders left without files.
        [Fact]
        public void FilesCalculatorCountsFilesAndEmptyFoldersArePruned()
        {
            var root = new Directory("C:");
            var docs = root.Add(new Directory("Docs"));
            docs.Add(new File("a.doc", 1));
            docs.Add(new File("b.txt", 1));
            var empty = root.Add(new Directory("Empty"));
            empty.Add(new Directory("Inner"));

            var all = new FilesCalculator();
            root.Visit(all);
            var matching = new FilesCalculator(new MediaFilter("doc"));
            root.Visit(matching);

            Assert.Equal(2, all.Files.Length);
            Assert.Equal(new[] { @"C:\Docs\a.doc" }, matching.Files.Select(f => f.Path));

            root.Visit(new EmptyDirsRemoverVisitor());
            Assert.Equal(new[] { "Docs" }, root.Children.Select(c => c.Name));
        }

        // The tree's drive provider: a folder's size counts every file below it and its folders,
        // subfolders are seen, and a folder outside the drive counts nothing.
        [Fact]
        public void DriveInformationMeasuresFoldersOnItsDrive()
        {
            string sub = Path.Combine(_root, "sub");
            System.IO.Directory.CreateDirectory(Path.Combine(sub, "deeper"));
            System.IO.File.WriteAllText(Path.Combine(_root, "a.bin"), "12345");
            System.IO.File.WriteAllText(Path.Combine(sub, "deeper", "b.bin"), "123");
            var drive = new DriveInformation(_root, DriveType.Fixed);

            int files, folders;
            Assert.Equal(8, drive.FolderSize(_root, out files, out folders));
            Assert.Equal(2, files);
            Assert.Equal(2, folders);
            Assert.True(drive.HasFolders());
            Assert.True(drive.CanAccess(_root));

            Assert.Equal(0, drive.FolderSize(Path.GetTempPath() + "elsewhere", out files, out folders));
            Assert.Equal(0, files);
        }

        // The recovery tree's file: versions are kept newest first, whatever order they come in,
        // and the newest is current until another of them is chosen, which then stays current.
        [Fact]
        public void RecoverFileInfoKeepsVersionsNewestFirst()
        {
            var file = new RecoverFileInfo { FullPath = @"C:\Docs\a.doc" };
            var older = new VersionInfo { DateUpload = new DateTime(2020, 1, 1) };
            var newer = new VersionInfo { DateUpload = new DateTime(2021, 1, 1) };

            file.AddVersion(older);
            file.AddVersion(newer);

            Assert.Equal(new[] { newer, older }, file.Versions);
            Assert.Same(newer, file.CurrentVersion);
            file.CurrentVersion = older;
            Assert.Same(older, file.CurrentVersion);
            file.AddVersion(new VersionInfo { DateUpload = new DateTime(2022, 1, 1) });
            Assert.Same(older, file.CurrentVersion);
        }

        // The recovery's zip extraction: entries land in the destination, and an archive with an
        // entry that points outside it is refused (state Terminated, with its reason) before that
        // entry is written.
        [Fact]
        public void ZipExtractionWritesEntriesAndRefusesOnesOutsideTheDestination()
        {
            var good = Path.Combine(_root, "good.zip");
            var evil = Path.Combine(_root, "evil.zip");
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("docs/a.txt", "abc");
                zip.Save(good);
            }
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("../escaped.txt", "x");
                zip.Save(evil);
            }
            var target = Path.Combine(_root, "out");

            var extract = new CalnoNo.TordeTro.UncompressZip64Process(good, target);
            extract.Start();
            Assert.Equal(DorbeVex.Common.UncompressState.Completed, extract.State);
            Assert.Equal("abc", System.IO.File.ReadAllText(Path.Combine(target, "docs", "a.txt")));

            var refused = new CalnoNo.TordeTro.UncompressZip64Process(evil, target);
            refused.Start();
            Assert.Equal(DorbeVex.Common.UncompressState.Terminated, refused.State);
            Assert.Contains("outside the destination", refused.ErrorMessage);
            Assert.False(System.IO.File.Exists(Path.Combine(_root, "escaped.txt")));
        }

        // The Explorer overlay notice: with no overlay handler listening on the pipe, the message
        // is dropped and logged instead of failing the caller.
        [Fact]
        public void OverlayNoticeWithoutListenerIsDropped()
        {
            var observer = new OverlayObserver("calnono-test-" + Guid.NewGuid().ToString("N"));

            observer.Notify(_root + @"\a.doc", default(DorbeVex.Integration.Pipe.OverlayMessage));
        }

        // Job: the schedule editor the factory creates is set to a daily run; the schedule read back
        // from it is registered as the online backup task through the Task Scheduler, then removed.
        [Fact]
        public void ScheduleEditorValueIsSavedAsTheBackupTask()
        {
            var savedFolder = TaskService.TasksFolder;
            TaskService.TasksFolder = Path.Combine(_root, "tasks");
            try
            {
                TaskTimeBase chosen;
                using (var editor = ScheduleFactory.Instance.CreateSheduleEdit())
                {
                    editor.Value = new TaskTimeDaily(DateTime.Today.AddHours(22).AddMinutes(15), "hh:mm tt");
                    chosen = editor.Value;
                }

                var engine = BackupSchedulerEngineImpl.Create("/opt/app/sosuploadagent.exe");
                string principal;
                using (var identity = System.Security.Principal.WindowsIdentity.GetCurrent())
                    principal = identity.Name;
                Assert.True(engine.ScheduleOnlineBackup("bob@example.com", chosen, ScheduledTaskIdentity.FromPrincipalName(principal)));

                var daily = Assert.IsType<TaskTimeDaily>(engine.LoadOnlineBackupTask("bob@example.com").Triggers.Single());
                Assert.Equal(new TimeSpan(22, 15, 0), daily.StartTime.TimeOfDay);
                engine.UnscheduleOnlineBackup("bob@example.com");
                Assert.Null(engine.LoadOnlineBackupTask("bob@example.com"));
            }
            finally
            {
                TaskService.TasksFolder = savedFolder;
            }
        }

        // Job: the sign-in's server lookup (GlobalURL.GetGlobalAddress, as Proxy's sign-in calls it)
        // asks the global server's users service for the login's data server and points the web
        // services at it; a login the server does not know gets no address.
        [Fact]
        public void SignInLooksUpTheDataServerOfTheLogin()
        {
            using (var standIn = new StandIn(Path.Combine(_root, "server")))
            {
                standIn.Start();
                standIn.CreateAccount("carl", "secret1", "Carl", "carl@example.test", false, true);
                var settings = (System.Configuration.ApplicationSettingsBase)typeof(Account).Assembly
                    .GetType("CalnoNo.Properties.Settings").GetProperty("Default").GetValue(null);
                settings["CalnoNo_WSClientService_ClientService"] = standIn.BaseUrl + "/WebAPI/ClientService/ClientService.asmx";

                using (var form = new System.Windows.Forms.Form())
                {
                    var label = new System.Windows.Forms.Label();
                    form.Controls.Add(label);
                    string error;
                    Assert.Equal(standIn.BackupHost, GlobalURL.GetGlobalAddress("carl", label, out error));
                    Assert.Equal(string.Empty, error);
                    Assert.Equal(standIn.BackupHost, WS.ServerUrl);
                    Assert.Equal(string.Empty, GlobalURL.GetGlobalAddress("nobody", label, out error));
                }
            }
        }

        // Job: a restore started as the recovery screens start it (RecoverStarter.RecoverFiles) opens
        // the progress window on its own thread; a run with nothing to restore finishes at once and
        // the window swaps its progress view for the report, until the user closes it.
        [Fact]
        public void RecoverStarterShowsTheReportWhenTheRunFinishes()
        {
            CalnoNo.Recovery.RecoverStarter.RecoverFiles(StoredAccount("carl", "secret1"), new System.Collections.Specialized.StringCollection(), _root, false);

            var form = WaitFor(() => System.Windows.Forms.Application.OpenForms.OfType<CalnoNo.Recovery.RecoverProgressForm>().FirstOrDefault());
            WaitFor(() => (bool)form.Invoke(new Func<bool>(() => form.Controls.OfType<CalnoNo.Recovery.frmReport>().Any())) ? form : null);
            Assert.Equal("Thank you for using Online Backup", (string)form.Invoke(new Func<string>(() => form.TitleText)));
            form.Invoke(new System.Action(form.Close));
            WaitFor(() => System.Windows.Forms.Application.OpenForms.OfType<CalnoNo.Recovery.RecoverProgressForm>().Any() ? null : form);
        }

        // Job: a restore run against the data server (the stand-in's RDSS1 key and utilities
        // services, as the old client calls them): the key is fetched for the login, and a file the
        // server does not hold ends as that file's web-service error, with the server's reason,
        // while the run itself completes.
        [Fact]
        public void RecoveryRunReportsAFileTheServerDoesNotHold()
        {
            using (var standIn = new StandIn(Path.Combine(_root, "server")))
            {
                standIn.Start();
                standIn.CreateAccount("carl", "secret1", "Carl", "carl@example.test", false, true);
                WS.ReCreateWebServices("https://" + standIn.BackupHost);
                var processor = new CalnoNo.Recovery.RecoveryProcessor(StoredAccount("carl", "secret1"), new System.Collections.Specialized.StringCollection { "FDLIST999?-1" }, _root, false, new CalnoNo.Recovery.OverrideFileUtilities().OverrideFileCallback);
                var errors = new System.Collections.Generic.List<CalnoNo.Recovery.RecoveryErrorEventArgs>();
                processor.RecoveryError += (sender, e) => errors.Add(e);

                Assert.Equal(CalnoNo.Recovery.RecoverResult.Successfully, processor.Run());
                var error = Assert.Single(errors);
                Assert.Equal("FDLIST999?-1", error.Key);
                Assert.Equal(CalnoNo.Recovery.RecoveryErrorType.WS, error.ErrorType);
                Assert.Contains("File not found FDLIST999?-1", error.Message);
            }
        }

        // The tree's protect list: a checked folder covers the files below it and shows checked;
        // unchecking a subfolder leaves the folder partly checked, and the change is announced with
        // the folder's path (with its separator) to the views that keep the marks.
        [Fact]
        public void ProtectListMarksFoldersCheckedOrPartlyChecked()
        {
            string docs = Path.Combine(_root, "docs");
            string old = Path.Combine(docs, "old");
            var manager = new CalnoNo.TreeView.ProtectManager();
            var changed = new System.Collections.Generic.List<string>();
            manager.ChangeValue += (sender, e) => changed.Add(e.Path);

            manager.AddProtectDir(docs);
            Assert.True(manager.IsFileProtected(Path.Combine(old, "a.doc")));
            Assert.Equal(System.Windows.Forms.CheckState.Checked, manager.GetCheckState(docs));

            manager.RemoveProtectDir(old);
            Assert.False(manager.IsFileProtected(Path.Combine(old, "a.doc")));
            Assert.Equal(System.Windows.Forms.CheckState.Indeterminate, manager.GetCheckState(docs));
            Assert.Equal(System.Windows.Forms.CheckState.Unchecked, manager.GetCheckState(old));
            Assert.Equal(new[] { docs + Path.DirectorySeparatorChar, old + Path.DirectorySeparatorChar }, changed);
        }

        // Job: the old client's "files to protect" control on the file-system provider: files and
        // folders dragged onto it from Explorer are accepted and join its protect list (a folder as
        // a folder, with everything below it).
        [Fact]
        public void ProtectControlProtectsWhatIsDroppedOnIt()
        {
            string folder = Path.Combine(_root, "docs");
            System.IO.Directory.CreateDirectory(folder);
            string file = Path.Combine(_root, "a.doc");
            System.IO.File.WriteAllText(file, "abc");
            using (var form = new System.Windows.Forms.Form())
            using (var control = new CalnoNo.TreeView.DirsAndFilesProtect { DataProvider = new DorbeVex.Client.Library.Backup.FSDataProvider() })
            {
                form.Controls.Add(control);
                form.Show();
                var data = new System.Windows.Forms.DataObject(System.Windows.Forms.DataFormats.FileDrop, new[] { folder, file });
                var drag = new System.Windows.Forms.DragEventArgs(data, 0, 0, 0, System.Windows.Forms.DragDropEffects.Copy, System.Windows.Forms.DragDropEffects.None);
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

                typeof(System.Windows.Forms.Control).GetMethod("OnDragEnter", flags).Invoke(control, new object[] { drag });
                Assert.Equal(System.Windows.Forms.DragDropEffects.All, drag.Effect);
                typeof(System.Windows.Forms.Control).GetMethod("OnDragDrop", flags).Invoke(control, new object[] { drag });

                Assert.True(control.ProtectManager.IsFileProtected(Path.Combine(folder, "b.doc")));
                Assert.True(control.ProtectManager.IsFileProtected(file));
                Assert.Equal(System.Windows.Forms.CheckState.Checked, control.ProtectManager.GetCheckState(folder));
                Assert.False(control.ProtectManager.IsFileProtected(Path.Combine(_root, "other.doc")));
            }
        }

        // An account made empty (no login yet) starts on a blank row that takes its values.
        [Fact]
        public void EmptyAccountStartsOnABlankRow()
        {
            var account = new Account();
            account.AvialableSpace = 512000;
            Assert.Equal(512000, account.AvialableSpace);
        }

        // The used space (kept in kilobytes, as tbl_Recover sums it) of 3 Gb, in bytes.
        [Fact]
        public void UsedSpaceOfThreeGigabytesInBytes()
        {
            var account = new Account();
            typeof(Account).GetField("usedSpace", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(account, 3 * 1024 * 1024);
            Assert.Equal(3L * 1024 * 1024 * 1024, account.UsedSpace);
        }

        // An excluded folder as GetExcludedFolders hands it out (a copied row, no adapter): a Save
        // that cannot write fails to its caller and leaves the edit pending.
        [Fact]
        public void ExcludedFolderSaveThatFailsKeepsTheEdit()
        {
            var table = new VALSAFENDatabaseTables.tbl_excludedDirListDataTable();
            var row = table.Newtbl_excludedDirListRow();
            row.tdname = @"C:\Temp";
            row.foldersize = 10;
            table.Addtbl_excludedDirListRow(row);
            row.AcceptChanges();
            var folder = (ExcludedFolder)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(ExcludedFolder));
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(ExcludedFolder).GetField("row", flags).SetValue(folder, row);
            typeof(ExcludedFolder).GetField("dataTable", flags).SetValue(folder, table);

            folder.FolderSize = 20;
            Assert.ThrowsAny<Exception>(() => folder.Save());
            Assert.Equal(System.Data.DataRowState.Modified, row.RowState);
        }

        // The account as the client keeps it in its dbConfig.mdb row (which OleDb cannot read here).
        private static Account StoredAccount(string login, string password)
        {
            var account = (Account)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(Account));
            var row = new VALSAFENDatabaseTables.tbl_configDataTable().Newtbl_configRow();
            row.tUsername = login;
            row.tPassword = Global.EncryptPassword(password);
            typeof(Account).GetField("row", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(account, row);
            return account;
        }

        private static T WaitFor<T>(Func<T> found) where T : class
        {
            for (int i = 0; i < 200; i++)
            {
                var result = found();
                if (result != null)
                    return result;
                System.Threading.Thread.Sleep(100);
            }
            throw new TimeoutException();
        }
}
}
