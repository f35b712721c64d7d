using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Stubs.ServerStandIn;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.UserControls;
using DorbeVex.Client.Library.UI.OldWizards;
using DorbeVex.Client.Library.UI.OldWizards.Local;
using DorbeVex.Client.Library.UI.OldWizards.Online;
using DorbeVex.Client.Library.UI.OldWizards.Online.Recovery;
using Xunit;
using TaskScheduler = Microsoft.Win32.TaskScheduler;
using CommonResources = DorbeVex.Common.Resources;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// 066's old wizards: the online restore wizard that OnlineWizardFactory builds, opened by the
    /// home page's restore button and run through its three steps against the server stand-in;
    /// the local wizard's frame and summary page.
    /// </summary>
    public class OldWizardTests
    {
        private static IEnumerable<Control> Descendants(Control root)
        {
            foreach (Control child in root.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child))
                    yield return grandChild;
            }
        }

        private static void WaitFor(Func<bool> condition, string what)
        {
            for (int i = 0; i < 600 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            Assert.True(condition(), what);
        }

        // The home page's restore button opens the wizard in the build's container: the first step
        // refreshes the backup history, Next shows the backed-up system's tree, the checked files
        // go to the target step, and Finish restores them into the account's recovery folder and
        // brings the home page back.
        [Fact]
        public void HomePageRestoreRunsTheOnlineRecoveryWizardToARestore()
        {
            SynchronizationContext previousContext = SynchronizationContext.Current;
            IBuildLoader previousLoader = Global.BuildLoader;
            string folder = Path.Combine(Path.GetTempPath(), "owz-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // The account's backup server services answer at the UrlInfiniscale setting (127.0.0.1:8780).
                using (var standIn = new StandIn(Path.Combine(folder, "server"), 8780))
                {
                    Account account = RestoreTests.SignInWithBackedUpFile(standIn, folder, "owen", out byte[] content);
                    Global.Account = account;
                    var loader = new BuildLoaderUi();
                    loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                    Global.BuildLoader = loader;
                    Design.Mode = false;
                    string target = Path.Combine(folder, "restored");
                    Directory.CreateDirectory(target);
                    ((VALSAFEN.Client.Core.Settings.IFilterSettings)account.Settings).FolderRecovery = target;

                    account.AlreadyAskedToChangeAccount = true;
                    using (var page = new FrmNewWizardHomePage())
                    {
                        page.Show();
                        // The wizard runs modal: its pages are driven from a timer, each once the
                        // previous one has loaded.
                        int stage = 0;
                        Exception driveFailure = null;
                        DateTime giveUp = DateTime.Now.AddSeconds(120);
                        var drive = new System.Windows.Forms.Timer { Interval = 200 };
                        drive.Tick += (s, e) =>
                        {
                            WizardForm wizard = Application.OpenForms.OfType<WizardForm>().FirstOrDefault();
                            if (wizard == null)
                                return;
                            try
                            {
                                Assert.True(DateTime.Now < giveUp, "wizard stage " + stage);
                                RecoveryService service = RecoveryService.Get(account, new LocalBackupManager(account), null, 10);
                                if (stage == 0 && service.IsRefreshed && !service.IsRefreshing)
                                {
                                    Assert.IsType<VALSAFENWizardContainer>(wizard.WizardContainer);
                                    wizard.WizardContainer.NextButton.PerformClick();
                                    stage = 1;
                                }
                                else if (stage == 1 && wizard.Steps[1].Parent != null)
                                {
                                    // The system's box in the recovery tree is clicked (the tree's state-icon click).
                                    RecoveryTreeView tree = Descendants(wizard.Steps[1]).OfType<RecoveryTreeView>().Single();
                                    typeof(RecoveryTreeView).GetMethod("OnClickStateIcon", BindingFlags.NonPublic | BindingFlags.Instance)
                                        .Invoke(tree, new object[] { tree.Nodes[0] });
                                    wizard.WizardContainer.NextButton.PerformClick();
                                    stage = 2;
                                }
                                else if (stage == 2 && wizard.Steps[2].Parent != null)
                                {
                                    Assert.Equal(target, Descendants(wizard.Steps[2]).OfType<RecoverPathControl>().Single().RecoveryPath);
                                    stage = 3;
                                    drive.Stop();
                                    wizard.WizardContainer.NextButton.PerformClick();
                                }
                            }
                            catch (Exception ex)
                            {
                                driveFailure = ex;
                                drive.Stop();
                                wizard.Close();
                            }
                        };
                        drive.Start();
                        ((Button)page.Controls.Find("btnRunORW", true).Single()).PerformClick();
                        drive.Dispose();
                        Assert.Null(driveFailure);
                        Assert.Equal(3, stage);
                        Assert.True(page.Visible);

                        string restored = null;
                        WaitFor(() =>
                        {
                            restored = Directory.GetFiles(target, "a.txt", SearchOption.AllDirectories).FirstOrDefault();
                            return restored != null && new FileInfo(restored).Length == content.Length;
                        }, "restored");
                        Assert.Equal(content, File.ReadAllBytes(restored));
                        // The progress window closes once its restore has ended.
                        FrmRecovery progress = Application.OpenForms.OfType<FrmRecovery>().Single();
                        for (int i = 0; i < 100 && !progress.IsDisposed; i++)
                        {
                            progress.Invoke(new Action(progress.Close));
                            Thread.Sleep(100);
                        }
                    }
                }
            }
            finally
            {
                Global.BuildLoader = previousLoader;
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        // The local wizard's summary page shows the set it was given: its folders (as folders) and
        // files in the protected list, and the details of a full set without a schedule.
        [Fact]
        public void LocalWizardSummaryShowsTheSet()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lws-" + Guid.NewGuid().ToString("N"));
            string docs = Path.Combine(dir, "Docs");
            string photos = Path.Combine(dir, "Photos");
            string note = Path.Combine(dir, "note.txt");
            using (var summary = new LocalWizardSummary())
            {
                summary.LoadData(docs + "|" + photos, note, 0, "Nightly", null);

                var list = (ListView)summary.Controls.Find("lvwProtectList", true).Single();
                Assert.Equal(new[] { docs + "=" + CommonResources.WizardSummary_Folder, photos + "=" + CommonResources.WizardSummary_Folder, note + "=" },
                    list.Items.Cast<ListViewItem>().Select(i => i.Text + "=" + i.SubItems[1].Text).ToArray());
                Assert.Equal(CommonResources.LocalWizardSummary_SummaryNotIncremantal.Replace("{0}", "Nightly"),
                    summary.Controls.Find("lblDetails", true).Single().Text);
            }
        }

        // The old local wizard's frame (066 LocalBackupStepForm, in the build's wizard container)
        // around the local backup control: the files, the set file, the schedule and the summary
        // pages, then Finish, run a local backup into the set's folder.
        [Fact]
        public void LocalBackupStepFormRunsALocalBackup()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lbs-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(dir, "Docs");
            string backups = Path.Combine(dir, "Backups");
            string setFile = Path.Combine(backups, "Nightly.bks");
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(backups);
            File.WriteAllText(Path.Combine(source, "a.txt"), "hello");
            ApplicationSettings.Reload();
            var settings = (XmlElement)ApplicationSettings.AppConfig.XmlDoc.SelectSingleNode("//appSettings");
            ((XmlElement)settings.SelectSingleNode("add[@key='LocalBackupBackgroundImage']"))
                .SetAttribute("value", Path.Combine(TestPaths.Bin, "images", "LocalBackupBackground.png"));
            string tasksFolder = TaskScheduler.TaskService.TasksFolder;
            TaskScheduler.TaskService.TasksFolder = Path.Combine(dir, "tasks");
            IBuildLoader previousLoader = Global.BuildLoader;
            SynchronizationContext previousContext = SynchronizationContext.Current;
            try
            {
                var loader = new BuildLoaderUi();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                Global.BuildLoader = loader;
                using (var form = new LocalBackupStepForm())
                {
                    form.Show();
                    form.LoadBackupUI();
                    Application.DoEvents();
                    Button next = ((BaseWizardContainer)form.Controls.Find("ucBaseWizardContainer", true).Single()).NextButton;
                    form.Controls.Find("txtFolders", true).Single().Text = source;
                    next.PerformClick();
                    form.Controls.Find("txtBackupFile", true).Single().Text = setFile;
                    next.PerformClick();
                    Assert.Equal("Nightly", form.Controls.Find("txtScheduleName", true).Single().Text);
                    next.PerformClick();
                    next.PerformClick();
                    Application.DoEvents();
                    Assert.True(form.IsDisposed || !form.Visible);
                }

                Assert.Equal(new[] { source }, File.ReadAllLines(setFile));
                Assert.Equal("hello", File.ReadAllText(Path.Combine(backups, "Nightly", "Docs", "a.txt")));
            }
            finally
            {
                Global.BuildLoader = previousLoader;
                SynchronizationContext.SetSynchronizationContext(previousContext);
                TaskScheduler.TaskService.TasksFolder = tasksFolder;
                ApplicationSettings.Reload();
                Directory.Delete(dir, true);
            }
        }
    }
}
