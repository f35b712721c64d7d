using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.UploadAgent;
using Ixvetor.SlimPlatform.Wrapper;
using Ixvetor.SlimPlatform.Wrapper.Engines;
using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Contracts.Pelnotia.DataContracts.BareMetal.Business;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// The upload agent (sosuploadagent.exe), which the scheduler's tasks, live protect and the "back up now"
    /// buttons start.
    /// </summary>
    public class UploadAgentTests
    {
        // A daily online backup of two folders, scheduled as the client schedules it, runs when the task's command
        // line is started: the agent signs the stored account in and uploads both folders' files to the server.
        [Fact]
        public void ScheduledTaskCommandLineUploadsTheBackupSet()
        {
            string folder = Path.Combine(Path.GetTempPath(), "uploadagent-" + Guid.NewGuid().ToString("N"));
            string savedTasksFolder = TaskService.TasksFolder;
            TaskService.TasksFolder = Path.Combine(folder, "tasks");
            var docs = new[] { Path.Combine(folder, "docs"), Path.Combine(folder, "photos") };
            foreach (var dir in docs)
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(dir).FullName, Path.GetFileName(dir) + ".txt"), "contents of " + dir);
            try
            {
                using (var standIn = new StandIn(Path.Combine(folder, "server")))
                {
                    string login = OnlineBackupTests.SignIn(standIn, "una", gcpUploads: true);
                    // Mono cannot read the power line (README), so no backup waits for mains power.
                    var user = UserSettings.Load(login);
                    user.SchedulingSettings.StartOnACPowerOnly = user.SchedulingSettings.PauseIfACPowerLost = false;
                    user.Save();
                    new BackupsetRepository().Insert(login, docs.Select(d => new BackupsetRepositoryItem(d, BackupOption.IsOnlineBackup | BackupOption.IsFolder, 0, false)).ToArray());

                    // The program runs from a folder of links to the build output, its config naming the stand-in,
                    // this run's data folder and the GCP storage (the stored account does not keep its storage type).
                    string exe = DataTransferTests.LinkedProgram(Path.Combine(folder, "app"), "sosuploadagent.exe", config => config
                        .Replace("http://127.0.0.1:8780", standIn.BaseUrl)
                        .Replace("%HOME%/.local/share/VALSAFEN", ApplicationSettings.CommonApplicationDataFolder)
                        .Replace("</appSettings>", "<add key=\"OverrideStorageType\" value=\"GCP\" /></appSettings>"));

                    string principal;
                    using (var identity = WindowsIdentity.GetCurrent())
                        principal = identity.Name;
                    Assert.True(BackupSchedulerEngineImpl.Create(exe).ScheduleOnlineBackup(login, new TaskTimeDaily(DateTime.Today.AddHours(21), "HH:mm"), ScheduledTaskIdentity.FromPrincipalName(principal)));
                    ExecAction action;
                    using (var tasks = new TaskService())
                        action = tasks.RootFolder.Tasks.Single().Definition.Actions.OfType<ExecAction>().Single();

                    // (The task's working folder is the tests' design-mode install path, which does not exist here.)
                    var run = Process.Start(new ProcessStartInfo("mono", "\"" + action.Path + "\" " + action.Arguments) { UseShellExecute = false, RedirectStandardError = true });
                    string log = run.StandardError.ReadToEnd();
                    Assert.True(run.WaitForExit(120000), log);
                    Assert.True(run.ExitCode == 0, log);

                    var files = standIn.Store.Read(d => d.Files.Where(f => f.UserName == login).ToArray());
                    Assert.Equal(new[] { "docs.txt", "photos.txt" }, files.Select(f => f.FileName).OrderBy(n => n).ToArray());
                    Assert.All(files, f => Assert.True(new FileInfo(standIn.Store.BlobPath(login, f.Versions.Single().ServerFileName)).Length > 0, log));
                }
            }
            finally
            {
                TaskService.TasksFolder = savedTasksFolder;
                ApplicationSettings.Reload();
            }
        }

        // A bare-metal backup as the bare-metal tile's "Back up now" and its schedule start the agent: the account's
        // bare-metal settings (saved as its settings page saves them) name two volumes and a destination, which the
        // engine's host (001's wrapper in Wcf mode) takes as its data catalog; forced, the backup is full, and the next
        // run without the flag is incremental.
        [Fact]
        public void BareMetalBackupNowWritesFullThenIncrementalBackupIntoTheDestination()
        {
            string folder = Path.Combine(Path.GetTempPath(), "baremetal-" + Guid.NewGuid().ToString("N"));
            string destination = Path.Combine(folder, "nas", "images");
            var host = ObraLioServiceTests.StartProgram("Ixvetor.SlimPlatform.Wrapper.exe", "Wcf");
            try
            {
                Assert.True(ObraLioServiceTests.WaitForPort(8741, TimeSpan.FromSeconds(30)));
                using (var standIn = new StandIn(Path.Combine(folder, "server")))
                {
                    string login = OnlineBackupTests.SignIn(standIn, "bart", gcpUploads: false);
                    var user = UserSettings.Load(login);
                    user.SchedulingSettings.StartOnACPowerOnly = user.SchedulingSettings.PauseIfACPowerLost = false;
                    user.Save();
                    var account = Global.Account;
                    account.InfiniscaleServer.SetBareMetalSettings(new BareMetalSettings
                    {
                        SourceVolumes = new List<char> { 'C', 'D' },
                        DestinationPath = destination,
                        DestinationPathUserName = "nas",
                        DestinationPathPasswordEncrypted = StringEncryption.Encrypt("secret", null)
                    }, () => account.AuthToken, () => account.RefreshInformation());
                    string exe = DataTransferTests.LinkedProgram(Path.Combine(folder, "app"), "sosuploadagent.exe", config => config
                        .Replace("http://127.0.0.1:8780", standIn.BaseUrl)
                        .Replace("%HOME%/.local/share/VALSAFEN", ApplicationSettings.CommonApplicationDataFolder));

                    foreach (var force in new[] { "forcefullbackup", "" })
                    {
                        var run = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" backupnow {login} baremetal {force}") { UseShellExecute = false, RedirectStandardError = true });
                        string log = run.StandardError.ReadToEnd();
                        Assert.True(run.WaitForExit(120000), log);
                        Assert.True(log.Contains($"Backup BareMetal for {login} completed"), log);
                        Assert.DoesNotContain($"Backup BareMetal for {login} failed", log);
                    }

                    var sets = new List<BackupSetInfo>();
                    using (var catalog = new DataCatalogEnumeratorEngine(new JalleroDataCatalogEnumeratorCommand { DataCatalogPath = destination }))
                        catalog.EnumBackupSet(sets.Add);
                    Assert.Equal(new[] { true, false }, sets.Select(set => set.IsFullBackup).ToArray());
                    Assert.All(sets, set => Assert.Equal("C,D", set.Volumes));
                }
            }
            finally
            {
                host.Kill();
                ApplicationSettings.Reload();
            }
        }

        // A program's start (Bootstrapper.SetupDatabase) protects stored passwords with DPAPI at machine scope: the
        // client's sign-in stores the password in no readable form, and the agent, another program, reads it back
        // and signs in (exit code 4 if its sign-in is refused).
        [Fact]
        public void PasswordStoredAtClientSignInIsProtectedAndTheAgentSignsInWithIt()
        {
            string folder = Path.Combine(Path.GetTempPath(), "uploadagent-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var standIn = new StandIn(Path.Combine(folder, "server")))
                {
                    string login = OnlineBackupTests.SignIn(standIn, "ute", gcpUploads: false);
                    using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "ValleLin.db")))
                    using (var command = new SQLiteCommand("SELECT tPassword FROM tbl_config WHERE tUserName = @user", connection))
                    {
                        command.Parameters.AddWithValue("@user", login);
                        connection.Open();
                        Assert.DoesNotContain("secret1", (string)command.ExecuteScalar());
                    }
                    var user = UserSettings.Load(login);
                    user.SchedulingSettings.StartOnACPowerOnly = user.SchedulingSettings.PauseIfACPowerLost = false;
                    user.Save();

                    string exe = DataTransferTests.LinkedProgram(Path.Combine(folder, "app"), "sosuploadagent.exe", config => config
                        .Replace("http://127.0.0.1:8780", standIn.BaseUrl)
                        .Replace("%HOME%/.local/share/VALSAFEN", ApplicationSettings.CommonApplicationDataFolder));
                    var run = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" backupnow " + login) { UseShellExecute = false, RedirectStandardError = true });
                    string log = run.StandardError.ReadToEnd();
                    Assert.True(run.WaitForExit(120000), log);
                    Assert.True(run.ExitCode == 0, log);
                }
            }
            finally
            {
                ApplicationSettings.Reload();
            }
        }

        // The forms its callers write: 045's scheduler (run mode, scheduled, forced full, end time, backup set),
        // "back up now" (ignore policy, executor, session id), live protect, 066 CalnoNo's "<login> <mode>"; -showui
        // and pmustart name no backup; anything else is refused.
        [Fact]
        public void ArgumentFormsBecomeTheAgentsRequest()
        {
            var image = Program.ReadRequest("backupnow ann imagestream scheduledbackup backupset=F1 endtime=18:30:00".Split(' '));
            Assert.Equal("ann", image.Credo.Login);
            Assert.Equal(BackupType.ImageStream | BackupType.Scheduled, image.Type);
            Assert.Equal("F1", image.Id);
            Assert.Equal(DateTime.Today.AddHours(18.5), image.EndTime);

            Assert.Equal(ScheduleTypes.Forced, Program.ReadRequest("backupnow ann exchange scheduledbackup forcefullbackup".Split(' ')).ScheduleType);
            Assert.Equal(BackupType.Online | BackupType.LiveProtect, Program.ReadRequest("backupnow ann liveprotect".Split(' ')).Type);

            var session = Guid.NewGuid();
            var now = Program.ReadRequest(new[] { "backupnow", "ann", "ignorePolicy", "-executor", CredentialsHelper.Protect(new ExecutorCredentials { Login = "admin", Password = "pw" }), "backupSessionId=" + session.ToString("N") });
            Assert.Equal(BackupType.Online, now.Type);
            Assert.True(now.IgnorePolicy);
            Assert.Equal("admin", now.Credo.Executor.Login);
            Assert.Equal(session, now.BackupSessionId);
            Assert.Equal(default(DateTime), now.EndTime);

            var old = Program.ReadRequest(new[] { "ann", "scheduledbackup" });
            Assert.Equal("ann", old.Credo.Login);
            Assert.Equal(BackupType.Online | BackupType.Scheduled, old.Type);
            Assert.Null(Program.ReadRequest(new[] { "ann", "pmustart" }));
            Assert.Null(Program.ReadRequest(new[] { "-showui" }));
            Assert.Throws<ArgumentException>(() => Program.ReadRequest(new[] { "ann" }));
        }
    }
}
