using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Stubs.ServerStandIn;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Client.Library.Wizards.Steps;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// 066's set-up wizard as the wizard builder makes it (sign in, scan, backup set, upgrade,
    /// schedule, finish), run under Xvfb through its window against the server stand-in.
    /// </summary>
    public class SetupWizardTests
    {
        [Fact]
        public void SetupWizardSignsInAndFinishesWithTheScheduledSet()
        {
            string folder = Path.Combine(Path.GetTempPath(), "setup-" + Guid.NewGuid().ToString("N"));
            string chosen = Path.Combine(folder, "docs");
            Directory.CreateDirectory(chosen);
            File.WriteAllText(Path.Combine(chosen, "a.txt"), "hello");
            using (var standIn = new StandIn(Path.Combine(folder, "server")))
            {
                standIn.Start();
                string login = "sally" + Guid.NewGuid().ToString("N").Substring(0, 8);
                standIn.CreateAccount(login, "secret1", "Sally", "sally@example.test", false, true);
                var loader = new BuildLoader();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                Global.BuildLoader = loader;
                WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
                Bootstrapper.SetupDatabase();

                var context = new OnlineBackupWizardContext();
                var wizard = new WizardBuilderBase().BuildSetupWizard(context);
                var presenter = new PresenterLoader().GetPresenter(wizard);
                using (var view = (WizardView)presenter.GetView())
                {
                    view.Show();

                    // A wrong password: the server's refusal is shown and the sign-in page stays.
                    var signIn = (Control)presenter.GetCurrentStep().GetView();
                    signIn.Controls.Find("cmbSignInLogin", true)[0].Text = login;
                    signIn.Controls.Find("txtSignInPassword", true)[0].Text = "wrong1";
                    view.NextButton.PerformClick();
                    Assert.IsType<SignInStepPresenter>(presenter.GetCurrentStep());
                    Assert.NotEmpty(view.Controls.Find("statusLabel", true)[0].Text);

                    signIn.Controls.Find("txtSignInPassword", true)[0].Text = "secret1";
                    view.NextButton.PerformClick();
                    Assert.Equal(login, context.Account.Login);
                    // Past its first launch: on the first, the scheduler step stores the Windows
                    // user's SID, which Mono's WindowsIdentity does not give.
                    context.Account.IsFirstAppLaunch = false;

                    ((IScannerStepPresenter)presenter.GetCurrentStep()).DoNotScan = true;
                    view.NextButton.PerformClick();
                    var tree = ((BackupsetStepView)presenter.GetCurrentStep().GetView()).Tree;
                    WizardTests.FindNode(tree, chosen).Checked = true;
                    view.NextButton.PerformClick();
                    view.NextButton.PerformClick();

                    var scheduler = (ISchedulerStepPresenter)presenter.GetCurrentStep();
                    scheduler.RunBackupNow = false;
                    scheduler.RunScheduledBackup = true;
                    view.NextButton.PerformClick();

                    Assert.IsType<FinishStepPresenter>(presenter.GetCurrentStep());
                    view.FinishButton.PerformClick();
                    Assert.True(view.Result);
                }

                Assert.NotNull(BackupScheduler.LoadOnlineBackupTask(login));
            }
        }

        // Sign-up asks for a strong password typed twice, a full name and an e-mail address; the
        // Business edition also asks for a phone number.
        [Fact]
        public void SignUpNeedsItsFieldsAndTheBusinessEditionAPhoneNumber()
        {
            var step = new SignInStep { IsSignUp = true, SignUpIsUltraSafe = true, SignUpFullName = "Sam Smith", SignUpEmail = "sam@example.test", SignUpPassword = "secret1" };
            Assert.False(step.IsValid);
            step.SignUpConfirmPassword = "secret1";
            Assert.True(step.IsValid);

            var business = new VALSAFEN.Build.Business.SignInStepBusiness { IsSignUp = true, SignUpIsUltraSafe = true, SignUpFullName = "Sam Smith", SignUpEmail = "sam@example.test", SignUpPassword = "secret1", SignUpConfirmPassword = "secret1" };
            Assert.False(business.IsValid);
            business.SignUpPhone = "+1 (555) 010-0100";
            Assert.True(business.IsValid);
        }

        // The server (Exchange, SQL Server) scheduler step lets the wizard go on only with a way to
        // run the backup: now, or on a schedule of full or incremental backups; running when
        // nobody is logged on also needs the Windows account to run as.
        [Fact]
        public void ServerSchedulerStepNeedsARunChoiceAndAScheduleKind()
        {
            var step = new ExchangeSchedulerStep { EmailReport = new EmailReportPresenter(new Account("sam", "secret1") { Email = "sam@example.test" }) };
            Assert.False(step.IsValid);
            step.ScheduledBackup = true;
            Assert.False(step.IsValid);
            step.EnableIncrementalSchedule = true;
            Assert.True(step.IsValid);

            step.RunWhenNotLoggedOn = true;
            Assert.False(step.IsValid);
            step.WindowsCredentials = new WindowsCredentials(@"PC\sam", "pw");
            Assert.True(step.IsValid);
        }
    }
}
