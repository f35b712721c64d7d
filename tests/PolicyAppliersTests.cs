using System;
using System.IO;
using System.Linq;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
using VALSAFEN.Contracts.Pelnotia.Policy;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    // The backup policies of the account, fetched from the server and kept as one
    // scheduled task per policy (as FileBackupPerformer runs the applier before each backup).
    public class PolicyAppliersTests : IDisposable
    {
        private readonly string tasksFolder = Path.Combine(Path.GetTempPath(), "PolicyAppliersTests-" + Guid.NewGuid().ToString("N"));
        private readonly string savedTasksFolder = TaskService.TasksFolder;

        public PolicyAppliersTests()
        {
            TaskService.TasksFolder = tasksFolder;
        }

        public void Dispose()
        {
            TaskService.TasksFolder = savedTasksFolder;
            if (Directory.Exists(tasksFolder))
                Directory.Delete(tasksFolder, true);
        }

        // Job: the server's daily policy becomes the account's policy task; when the server no longer
        // assigns it, the next apply reports no policies and the task is removed.
        [Fact]
        public void ServerPolicyIsScheduledAndRemovedWhenUnassigned()
        {
            string folder = Path.Combine(Path.GetTempPath(), "policy-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder))
            {
                standIn.Start();
                standIn.CreateAccount("polly", "secret1", "Polly", "polly@example.test", false, true);
                var policy = new PolicyInfo
                {
                    PolicyId = "p1",
                    PolicyName = "Nightly",
                    BackupScheduleSettings = new[] { new BackupScheduleSettingsInfo { ScheduleType = BackupPolicyScheduleType.Daily, ScheduledTime = DateTime.Today.AddHours(22) } }
                };
                standIn.Store.Change(d => d.Accounts.First(a => a.UserName == "polly").Policies = new[] { policy });
                WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
                Bootstrapper.SetupDatabase();
                var applier = new BackupPoliciesApplier(new Account("polly", "secret1"));

                Assert.True(applier.RequestAndApply());

                var task = BackupScheduler.LoadBackupPolicyTask("polly", "p1");
                Assert.NotNull(task);
                Assert.IsType<TaskTimeDaily>(task.Triggers.Single());
                Assert.Equal(new TimeSpan(22, 0, 0), task.NextRunTime.TimeOfDay);

                standIn.Store.Change(d => d.Accounts.First(a => a.UserName == "polly").Policies = null);

                Assert.False(applier.RequestAndApply());
                Assert.Null(BackupScheduler.LoadBackupPolicyTask("polly", "p1"));
            }
        }
    }
}
