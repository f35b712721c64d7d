using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using Ixvetor.SlimPlatform.Wrapper.Engines;
using Ixvetor.SlimPlatform.Wrapper.Shared;
using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Ixvetor.SlimPlatform.Wrapper.Shared.Events;
using Ixvetor.SlimPlatform.Wrapper.Shared.WCFInterface;
using VALSAFEN.Contracts.RemoteControl;
using VALSAFEN.Stubs.ServerStandIn;
using VALSAFEN.Utils.Rc;
using VALSAFEN.Utils.Rc.BackupHub;
using Xunit;
using ErrorEventArgs = Ixvetor.SlimPlatform.Wrapper.Shared.Events.ErrorEventArgs;

namespace VALSAFEN.Tests
{
    public class DevicesEnginesTests
    {
        private static Process StartProgram(string exe, string args)
        {
            return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(TestPaths.Bin, exe) + "\" " + args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true, WorkingDirectory = Path.GetTempPath() });
        }

        // 001: the Backup command runs the engine with the settings the program sets and prints its events.
        [Fact]
        public void SlimPlatformBackupCommandRunsToCompletion()
        {
            var run = StartProgram("Ixvetor.SlimPlatform.Wrapper.exe", "Backup commands.xml");
            string output = run.StandardOutput.ReadToEnd();
            run.WaitForExit(30000);

            Assert.Contains("AddVolume F", output);
            Assert.Contains("Complete: Id=1, Status=Success", output);
        }

        private class Callback : IBaremetalServiceCallback
        {
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public ResultStatus Status;
            public void JobStarted(CommonEventArgs startedArgs) { }
            public void JobProgress(ProgressEventArgs progressArgs) { }
            public void JobCompleted(CompleteEventArgs completedArgs) { Status = completedArgs.Status; Done.Set(); }
            public void JobEvents(MessageEventArgs eventsArgs) { }
            public void JobError(ErrorEventArgs errorArgs) { }
            public void KeepAlive() { }
        }

        // 001 Wcf: the program serves 002's backup contract (net.tcp on 127.0.0.1 here); a client's
        // backup reports its completion through the callback contract.
        [Fact]
        public void SlimPlatformWcfServesBackupWithCallbacks()
        {
            var host = StartProgram("Ixvetor.SlimPlatform.Wrapper.exe", "Wcf");
            try
            {
                Assert.Contains("Listening", ReadUntil(host, "Listening"));
                URLs.BaremetalBackupUrl = "net.tcp://127.0.0.1:8741/ObraLioOnlineBackupService/BaremetalServiceBackup/";
                var callback = new Callback();
                var factory = new DuplexChannelFactory<IBaremetalServiceBackup>(new InstanceContext(callback),
                    BaremetalBackupBinding.CreateBinding(), URLs.BaremetalBackupUrl);
                var client = factory.CreateChannel();
                client.SubscribeCallback(new SubscribeCallbackRequest());
                client.StartBackup(new JalleroCommandBackup { DataCatalogPath = "catalog", Volumes = new[] { "C" } });

                Assert.True(callback.Done.Wait(20000));
                Assert.Equal(ResultStatus.Success, callback.Status);
                factory.Abort();
            }
            finally
            {
                host.Kill();
            }
        }

        private static string ReadUntil(Process process, string text)
        {
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.Contains(text)) { }
            return line ?? "";
        }

        // A restore needs a data catalog and a backup id before anything reaches the engine.
        [Fact]
        public void RestoreRefusesSettingsWithoutBackupId()
        {
            var error = Assert.Throws<ArgumentException>(() => new RestoreEngine(new JalleroCommandRestore { DataCatalogPath = "catalog" }));
            Assert.Equal("BackupId", error.Message);
        }

        // Backup sets made in a catalog are listed by the catalog's enumerator.
        [Fact]
        public void DataCatalogListsTheBackupsMadeInIt()
        {
            var catalog = Path.Combine(Path.GetTempPath(), "catalog-" + Guid.NewGuid().ToString("N"));
            using (var backup = new BackupEngine(new JalleroCommandBackup { DataCatalogPath = catalog, Volumes = new[] { "F" }, IsFullBackup = true }))
                Assert.Equal(ResultStatus.Success, backup.ExecuteAsync(CancellationToken.None).Result);

            int sets = 0;
            using (var enumerator = new DataCatalogEnumeratorEngine(new JalleroDataCatalogEnumeratorCommand { DataCatalogPath = catalog }))
                enumerator.EnumBackupSet(info => { sets++; Assert.True(info.IsFullBackup); Assert.Equal("F", info.Volumes); });
            Assert.Equal(1, sets);
        }

        // 001: the Restore command restores the backup its command file names, from that file's catalog.
        [Fact]
        public void SlimPlatformRestoreCommandReadsItsCommandFile()
        {
            var catalog = Path.Combine(Path.GetTempPath(), "restore-" + Guid.NewGuid().ToString("N"));
            using (var backup = new BackupEngine(new JalleroCommandBackup { DataCatalogPath = catalog, Volumes = new[] { "F" } }))
                Assert.Equal(ResultStatus.Success, backup.ExecuteAsync(CancellationToken.None).Result);
            string backupId = null;
            using (var enumerator = new DataCatalogEnumeratorEngine(new JalleroDataCatalogEnumeratorCommand { DataCatalogPath = catalog }))
                enumerator.EnumBackupSet(info => backupId = info.BackupId);
            var commands = Path.Combine(catalog, "restore.xml");
            using (var file = File.Create(commands))
                new XmlSerializer(typeof(JalleroCommandRestore)).Serialize(file, new JalleroCommandRestore { DataCatalogPath = catalog, BackupId = backupId, Volumes = new[] { "F" }, RestorePath = catalog });

            var run = StartProgram("Ixvetor.SlimPlatform.Wrapper.exe", "Restore \"" + commands + "\"");
            run.StandardInput.Close();
            string output = run.StandardOutput.ReadToEnd();
            run.WaitForExit(30000);

            Assert.Contains("BackupId: " + backupId, output);
            Assert.Contains("Complete: Id=1, Status=Success", output);
        }

        private class HubLog : VALSAFEN.Utils.Rc.IHubLog
        {
            public void WriteLine(int managedThreadId, string connectionId, string hubInternalName, VALSAFEN.Utils.Rc.HubLogLevel logLevel, string format, params object[] parameters) { }
        }

        private class AccountCookies : VALSAFEN.Utils.Rc.BaseHubCookiesProvider<AccountHubAuthInfo>
        {
            public override AccountHubAuthInfo GetNewLoginInfo()
            {
                return new AccountHubAuthInfo { BackupAccountAuthToken = "token", InstallationID = "installation-1" };
            }
        }

        // 064: the remote-control client logs in to the hub, connects, receives a script and reports it executed.
        [Fact]
        public void RemoteControlClientAnswersHubCommand()
        {
            using (var hub = new HubStandIn())
            {
                hub.Start();
                using (var proxy = new AccountHubProxy(hub.Url, new HubLog(), new AccountCookies()))
                {
                    proxy.ProxyParams = new ReliableHubProxyParams { WaitForOpenInMs = 30000, AttemptsCount = 10, WaitInMsBeforeNextAttempt = 500, ReExecuteAttemptsCount = 1 };
                    proxy.OpenHubConnection();
                    proxy.SubscribeOnExecuteScript(script => proxy.NotifyScriptExecutedSync(
                        new ScriptExecutedNotification { CommandId = script.CommandId, InstallationId = script.InstallationId, ExitCode = 0, ScriptOutput = "done" }));

                    hub.SendToClients("ExecuteScript", new ExecuteScriptData { CommandId = "cmd-1", InstallationId = "installation-1", ScriptBody = "echo" });

                    var call = hub.NextCall(TimeSpan.FromSeconds(20));
                    Assert.Equal("NotifyScriptExecuted", call.Method);
                    Assert.Equal("cmd-1", (string)call.Args[0]["CommandId"]);
                    Assert.Equal("done", (string)call.Args[0]["ScriptOutput"]);
                }
            }
        }
    }
}
