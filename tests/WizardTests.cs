using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Stubs.ServerStandIn;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Client.Library.Wizards.Steps;
using DorbeVex.ObraLio.Contracts;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// 066's file backup-set wizard (scanner, backup set, upgrade, scheduler) as the wizard builder
    /// makes it and the program opens it (the account context signed in, the presenter loader's
    /// wizard window), run under Xvfb through its buttons.
    /// </summary>
    public class WizardTests
    {
        [Fact]
        public void BackupsetWizardSavesTheCheckedFolderAndSchedulesTheBackup()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wiz-" + Guid.NewGuid().ToString("N"));
            string chosen = Path.Combine(folder, "docs");
            Directory.CreateDirectory(chosen);
            File.WriteAllText(Path.Combine(chosen, "a.txt"), "hello");
            using (var standIn = new StandIn(Path.Combine(folder, "server")))
            {
                string login = "wendy" + Guid.NewGuid().ToString("N").Substring(0, 8);
                var context = SignedIn(standIn, login);
                var wizard = new WizardBuilderBase().BuildOnlineBackupWizard(context);
                var presenter = new PresenterLoader().GetPresenter(wizard);
                using (var view = (WizardView)presenter.GetView())
                {
                    view.Show();
                    // The buttons lie inside the window, where a user can click them.
                    foreach (var button in new[] { view.BackButton, view.NextButton, view.FinishButton })
                        Assert.True(view.ClientRectangle.Contains(view.RectangleToClient(button.RectangleToScreen(button.ClientRectangle))), button.Name);

                    ((IScannerStepPresenter)presenter.GetCurrentStep()).DoNotScan = true;
                    view.NextButton.PerformClick();

                    // Nothing chosen yet: the set step holds the wizard back.
                    Assert.False(view.NextButton.Enabled);
                    var tree = ((BackupsetStepView)presenter.GetCurrentStep().GetView()).Tree;
                    FindNode(tree, chosen).Checked = true;
                    Assert.True(view.NextButton.Enabled);
                    view.NextButton.PerformClick();

                    Assert.IsType<UpgradeStepPresenter>(presenter.GetCurrentStep());
                    view.NextButton.PerformClick();

                    // The schedule is chosen on the step's page: no backup now, weekly, e-mailed reports.
                    Assert.IsAssignableFrom<ISchedulerStepPresenter>(presenter.GetCurrentStep());
                    ((CheckBox)view.Controls.Find("chkRunBackupNow", true).Single()).Checked = false;
                    ((CheckBox)view.Controls.Find("chkRunScheduledBackup", true).Single()).Checked = true;
                    ((RadioButton)view.Controls.Find("rbWeekly", true).Single()).Checked = true;
                    ((CheckBox)view.Controls.Find("chkSendEmailReports", true).Single()).Checked = true;
                    view.Controls.Find("txtEmailAddress", true).Single().Text = "wendy@example.test";
                    view.FinishButton.PerformClick();

                    Assert.True(view.Result);
                }

                var stored = Global.ProtectManagerFactory.Create();
                OnlineBackupRepository.Load(login, stored);
                Assert.True(stored.IsProtected(chosen));
                Assert.IsType<TaskTimeWeekly>(BackupScheduler.LoadOnlineBackupTask(login).GetTaskFirstTime());
                Assert.True(new AccountRepository(VALSAFEN.Client.Core.DB.DB.Config()).Load(login).SendEmailReport);
            }
        }

        // Two small folders deep in a larger folder: the set step counts their size, not that of
        // the folders above them, Finish stores it in the user's config, and the step counts it
        // again when the wizard is opened on the stored set.
        [Fact]
        public void BackupsetStepCountsOnlyTheChosenFolders_AndAgainOnReopening()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wiz-" + Guid.NewGuid().ToString("N"));
            string big = Path.Combine(folder, "big");
            var chosen = new[] { Path.Combine(big, "deep", "a"), Path.Combine(big, "deep", "b") };
            foreach (var dir in chosen)
            {
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(Path.Combine(dir, "f.txt"), new byte[3072]);
            }
            File.WriteAllBytes(Path.Combine(big, "big.bin"), new byte[1 << 20]);
            using (var standIn = new StandIn(Path.Combine(folder, "server")))
            {
                var context = SignedIn(standIn, "walt" + Guid.NewGuid().ToString("N").Substring(0, 8));
                for (int round = 0; round < 2; round++)
                {
                    var presenter = new PresenterLoader().GetPresenter(new WizardBuilderBase().BuildOnlineBackupWizard(context));
                    using (var view = (WizardView)presenter.GetView())
                    {
                        view.Show();
                        ((IScannerStepPresenter)presenter.GetCurrentStep()).DoNotScan = true;
                        view.NextButton.PerformClick();
                        var step = (BackupsetStepPresenter)presenter.GetCurrentStep();
                        if (round == 0)
                            foreach (var dir in chosen)
                                FindNode(((BackupsetStepView)step.GetView()).Tree, dir).Checked = true;
                        Assert.Equal(2 * 3072, step.BackupsetSize);
                        view.NextButton.PerformClick();
                        view.NextButton.PerformClick();
                        ((CheckBox)view.Controls.Find("chkRunBackupNow", true).Single()).Checked = false;
                        ((CheckBox)view.Controls.Find("chkRunScheduledBackup", true).Single()).Checked = true;
                        view.FinishButton.PerformClick();
                        Assert.True(view.Result);
                    }
                    Assert.Equal(2 * 3072, Config.Instance.BackupSetFilesSize);
                }
            }
        }

        // The scheduler step lets the wizard finish only with a way to run the backup: now, on a
        // schedule, or when nobody is logged on, which also needs the Windows account to run as.
        [Fact]
        public void SchedulerStepNeedsARunChoiceAndCredentialsToRunLoggedOff()
        {
            var context = new OnlineBackupWizardContext { Account = new Account("sam", "secret1") { Email = "sam@example.test" } };
            var step = new SchedulerStep { Context = context };
            step.EmailReport = new EmailReportPresenter(context.Account);
            step.LocalBackupConfig = new LocalBackupConfigurationPresenter(context.Account);
            step.TaskTime = new TaskTimeDaily(DateTime.Now, VALSAFEN.Integration.Scheduler2.Settings.SchedulingSettings.TimeFormat);

            Assert.True(step.IsValid);
            step.RunBackupNow = false;
            Assert.False(step.IsValid);

            step.RunWhenNotLoggedOn = true;
            Assert.False(step.IsValid);
            step.WindowsCredentials = new WindowsCredentials(@"PC\sam", "pw");
            Assert.True(step.IsValid);

            step.RunWhenNotLoggedOn = false;
            step.RunScheduledBackup = true;
            Assert.True(step.IsValid);
        }

        // The scanner step's results window lists the files of each enabled kind the scan found,
        // chosen by the kind's display name.
        [Fact]
        public void ScanResultsWindowListsTheFilesOfTheChosenKind()
        {
            var docs = new SmartScannerAccumulator("Documents") { Enabled = true };
            var folder = new BackupsetFolder("Work");
            docs.Add(folder.Add(new BackupsetFile("a.doc")));
            docs.Add(folder.Add(new BackupsetFile("b.doc")));
            var music = new SmartScannerAccumulator("Music") { Enabled = false };
            using (var form = new FrmSmartScannerResults(new[] { docs, music }))
            {
                form.Show();
                var kinds = (ComboBox)form.Controls.Find("lst_scnaccumulators", true)[0];
                var files = (ListView)form.Controls.Find("lst_scnobjects", true)[0];

                Assert.Equal(1, kinds.Items.Count);
                Assert.Equal(docs.DisplayName, kinds.Items[0].ToString());
                Assert.Equal(2, files.VirtualListSize);
            }
        }

        // A new account on the started stand-in, signed in through the wizard's context as the
        // program signs in (the edition loaded, the web services bound to the stand-in).
        private static OnlineBackupWizardContext SignedIn(StandIn standIn, string login)
        {
            standIn.Start();
            standIn.CreateAccount(login, "secret1", "Wendy", "wendy@example.test", false, true);
            var loader = new BuildLoader();
            loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
            Global.BuildLoader = loader;
            WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
            Bootstrapper.SetupDatabase();

            var context = new OnlineBackupWizardContext();
            context.SignIn(new Credentials { Login = login, Password = "secret1" });
            // Past its first launch: on the first, the scheduler step stores the Windows user's
            // SID, which Mono's WindowsIdentity does not give.
            context.Account.IsFirstAppLaunch = false;
            return context;
        }

        // The tree shows the drives first and reads a folder's children when it is expanded, as a
        // user opens it down to the folder.
        internal static TreeNode FindNode(TreeView tree, string path)
        {
            var root = tree.Nodes.Cast<TreeNode>().Where(n => path.StartsWith((string)n.Tag)).OrderByDescending(n => ((string)n.Tag).Length).First();
            var node = root;
            while ((string)node.Tag != path)
            {
                node.Expand();
                node = node.Nodes.Cast<TreeNode>().First(n => path == (string)n.Tag || path.StartsWith((string)n.Tag + Path.DirectorySeparatorChar));
            }
            return node;
        }
    }
}
