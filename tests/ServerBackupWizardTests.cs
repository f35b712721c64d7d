using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Stubs.ServerStandIn;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Client.Library.Wizards.Steps;
using DorbeVex.ObraLio.Contracts;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// 066's SQL Server backup wizard (database step, then scheduler step) as 039's SQL Server
    /// tile opens it: the signed-in account's context, the edition's wizard builder and the
    /// presenter loader's window, run under Xvfb. Its databases are those 045's ServerManager
    /// finds through the SQL Server VSS writer.
    /// </summary>
    public class ServerBackupWizardTests
    {
        private sealed class Terminator : IAppTerminator
        {
            public bool IsApplicationTerminated { get; private set; }

            public void TerminateApp(string errorMsg)
            {
                IsApplicationTerminated = true;
            }
        }

        // No SQL Server runs here, so the VSS writer lists no instance: the database step shows
        // an empty list and holds the wizard back, as it does on a machine without SQL Server.
        [Fact]
        public void SqlServerWizardListsTheServerManagersDatabasesAndSchedulesTheBackups()
        {
            string folder = Path.Combine(Path.GetTempPath(), "sqlwiz-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(Path.Combine(folder, "server")))
            {
                standIn.Start();
                string login = "quinn" + Guid.NewGuid().ToString("N").Substring(0, 8);
                standIn.CreateAccount(login, "secret1", "Quinn", "quinn@example.test", false, true);
                var loader = new BuildLoaderUi();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                Global.BuildLoader = loader;
                Global.AppTerminator = new Terminator();
                WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
                Bootstrapper.SetupDatabase();
                var signIn = new OnlineBackupWizardContext();
                signIn.SignIn(new Credentials { Login = login, Password = "secret1" });

                var context = new MsSqlBackupWizardContext(signIn.Account);
                var wizard = Global.BuildLoader.BuildUi().WizardBuilder.BuildMsSqlBackupWizard(context);
                var presenter = Global.BuildLoader.BuildUi().PresenterLoader.GetPresenter(wizard);
                using (var view = (WizardView)presenter.GetView())
                {
                    view.Show();

                    var step = (Control)presenter.GetCurrentStep().GetView();
                    Assert.IsType<MsSqlBackupStepView>(step);
                    Assert.Empty(((CheckedListBox)step.Controls.Find("lstDatabases", true)[0]).Items);
                    Assert.Empty(context.Servers);
                    Assert.True(context.FirstRun);
                    Assert.False(view.NextButton.Enabled);
                    Assert.False(view.FinishButton.Enabled);
                }

                // The wizard's scheduler step, reached once a database is chosen: on the first run
                // it schedules daily full and incremental backups, and submitting it registers both
                // SQL Server tasks.
                var scheduler = (MsSqlSchedulerStep)wizard.Steps.Last();
                scheduler.Init();
                Assert.True(scheduler.ScheduledBackup && scheduler.EnableFullSchedule && scheduler.EnableIncrementalSchedule);
                Assert.False(scheduler.BackUpNow);
                scheduler.Submit();
                var tasks = BackupScheduler.LoadMSSqlTasks(login);
                Assert.NotNull(tasks.Full);
                Assert.NotNull(tasks.Incremental);

                context.Dispose();
            }
        }

        // The database step lets the wizard go on only with a database chosen, and each chosen
        // one needs the temp folder its server writes the backup to.
        [Fact]
        public void DatabaseStepNeedsAChosenDatabaseWithItsTempFolder()
        {
            using (var context = new MsSqlBackupWizardContext(new Account("sam", "secret1")))
            {
                var step = new ServerBackupStep { Context = context };
                var db = new MsSqlDatabase("Sales", "Sales");
                Assert.False(step.IsValid);

                step.SelectDatabaseToBackup(db, true);
                Assert.False(step.IsValid);
                db.TempBackupFolder = @"D:\SqlTemp";
                Assert.True(step.IsValid);

                step.SelectDatabaseToBackup(db, false);
                Assert.False(step.IsValid);
            }
        }
    }
}
