using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using DorbeVex.ObraLio;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.Service;
using Operations.Logger;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.SDK;
using VALSAFEN.Client.Core.SDK.Jobs;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Contracts.Faults;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// The backup agent service (040 Agent) served as ObraLioHost serves it: one Agent instance at
    /// Urls.UploadAgentUrl with 054's AgentBinding (net.tcp on 127.0.0.1 by the test setting).
    /// </summary>
    public class BackupServiceTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

        // A client pauses the queue, queues a request, reads status and queue, and resumes: the
        // request then runs and its end comes back to the client (with the engine's error here).
        // Under Mono the reply to the request-reply completion callback sometimes does not reach
        // the agent, so nothing after it is awaited.
        [Fact]
        public void ClientQueuesPausesResumesAndHearsTheBackupEnd()
        {
            BackupRequestQueue.ForgetStored();
            var agent = new Agent(new EventBus());
            using (var service = new Service(agent))
            {
                agent.Initialize();
                var client = service.Connect();
                Assert.Equal("StatusChanged Idle", service.Monitor.Next());

                client.PauseBackupQueue(0);
                Assert.Equal("BackupQueuePaused", service.Monitor.Next());
                client.NewBackupRequest(Request("anna"));
                Assert.Equal(AgentStatus.QueuePaused, client.GetStatus());
                // GetQueue's reply does not come back over Mono's net.tcp channel, so the queue is read in-process.
                Assert.Equal("anna", agent.GetQueue().Single().Credo.Login);
                Assert.False(client.IsIdle());

                client.ResumeBackupQueue();
                var started = service.Monitor.NextStartingWith("BackupSessionStarted");
                Assert.Equal($"BackupSessionStarted {BackupType.Online} anna", started);
                var completed = service.Monitor.NextStartingWith("BackupSessionCompleted");
                Assert.StartsWith($"BackupSessionCompleted {BackupType.Online} anna No backup engine", completed);
            }
            agent.Uninitialize();
        }

        // The agent as the service hosts it: 030's ObraLioHost opens it at the agent address with
        // the context the service's hosts share and starts its queue; a client connects and
        // pauses the queue, and the host closes as the service stops. The SDK server beside it
        // refuses the internet settings of a caller who has not signed in, and the stored settings
        // stay as they were.
        [Fact]
        public void ObraLioHostOpensTheAgentForClients()
        {
            BackupRequestQueue.ForgetStored();
            var callbacks = new CallbackManager(new SdkAuthProvider(Global.AuthServiceFactory.Create()));
            var host = new ObraLioHost(new JobRunner(callbacks, null), new NullLogger());
            var context = new CrossHostContext(new EventBus(), callbacks);
            using (var service = new Service(host, context))
            {
                var client = service.Connect();
                Assert.Equal("StatusChanged Idle", service.Monitor.Next());

                client.PauseBackupQueue(0);
                Assert.Equal("BackupQueuePaused", service.Monitor.NextStartingWith("BackupQueue"));
                Assert.Equal(AgentStatus.QueuePaused, client.GetStatus());

                string settingsFile = Path.Combine(ApplicationSettings.CommonApplicationDataFolder, "InternetSettings.xml");
                byte[] stored = File.Exists(settingsFile) ? File.ReadAllBytes(settingsFile) : null;
                var request = new SetInternetSettingsRequest
                {
                    Identity = new IdentityContract { SdkToken = "not-signed-in" },
                    InternetSettings = new InternetSettingsContract { Address = "proxy.example.test", Port = 3128, User = "user", Password = "secret" }
                };
                using (var sdk = new SdkServer(new JobRunner(callbacks, null), context))
                    Assert.Throws<FaultException<NotSignedIn>>(() => sdk.SetInternetSettings(request));
                Assert.Equal(stored, File.Exists(settingsFile) ? File.ReadAllBytes(settingsFile) : null);
            }
        }

        // Cancelling one user's backups takes only that user's requests out of the queue.
        [Fact]
        public void CancelBackupsRemovesOnlyThatUsersRequests()
        {
            var agent = new Agent(new EventBus());
            agent.PauseBackupQueue(0);
            agent.NewBackupRequest(Request("anna"));
            agent.NewBackupRequest(Request("ben"));
            agent.NewBackupRequest(Request("anna"));

            agent.CancelBackups("anna");

            Assert.Equal(new[] { "ben" }, agent.GetQueue().Select(r => r.Credo.Login));

            // Two requests of one type whose logins differ only in case are equal, and one in a set.
            var requests = new HashSet<BackupRequest>
            {
                new BackupRequest(new Credentials { Login = "Anna" }, BackupType.Online, default(DateTime)),
                new BackupRequest(new Credentials { Login = "anna" }, BackupType.Online, default(DateTime))
            };
            Assert.Single(requests);
        }

        // Requests still queued when the service stops are stored and run after the next start.
        [Fact]
        public void QueuedRequestsSurviveAServiceRestart()
        {
            BackupRequestQueue.ForgetStored();
            var stopped = new Agent(new EventBus());
            stopped.Initialize();
            stopped.PauseBackupQueue(0);
            stopped.NewBackupRequest(Request("anna"));
            stopped.Uninitialize();

            var started = new Agent(new EventBus());
            started.PauseBackupQueue(0);
            started.Initialize();
            Assert.Equal("anna", started.GetQueue().Single().Credo.Login);
            started.CancelBackups(null);
            started.Uninitialize();
        }

        // The agent takes a pause request and its channel faults before it confirms the pause:
        // the client's pause then fails as with an offline agent instead of waiting for ever.
        // The client asks only while a process of the service's name runs, and Mono's WCF
        // never faults a channel whose peer went away (nothing in it calls Fault), so the test
        // faults the client's channel as the transport does on .NET.
        [Fact]
        public void PauseFailsWhenTheChannelFaultsBeforeTheConfirmation()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Copy("/bin/sleep", Path.Combine(folder, "ObraLio.Service"));
            var agent = new UnconfirmingAgent();
            using (var named = Process.Start(Path.Combine(folder, "ObraLio.Service"), "60"))
            using (new Service(agent))
            {
                try
                {
                    var client = new AgentServiceClient();
                    var pause = Task.Run(() => client.PauseBackupQueue(0));
                    Assert.True(agent.PauseTaken.WaitOne(Wait));

                    var flags = BindingFlags.NonPublic | BindingFlags.Instance;
                    var proxy = RemotingServices.GetRealProxy(typeof(AgentServiceClient).GetField("_pipe", flags).GetValue(client));
                    var channel = proxy.GetType().GetField("channel", flags).GetValue(proxy);
                    typeof(CommunicationObject).GetMethod("Fault", flags).Invoke(channel, null);

                    Assert.True(pause == Task.WhenAny(pause, Task.Delay(Wait)).Result, "the pause still waits");
                    Assert.IsType<AgentOfflineException>(pause.Exception?.InnerException);
                }
                finally
                {
                    named.Kill();
                    named.WaitForExit();
                    Directory.Delete(folder, true);
                }
            }
        }

        private static Request Request(string login)
        {
            return new Request
            {
                Id = Guid.NewGuid().ToString(),
                Credo = new Credentials { Login = login },
                Type = BackupType.Online,
                CallingProcessName = "tests"
            };
        }

        private sealed class Service : IDisposable
        {
            private readonly ServiceHost _host;
            private readonly ObraLioHost _obraLioHost;
            private DuplexChannelFactory<IAgent> _factory;
            private IAgent _channel;

            public Service(Agent agent)
            {
                _host = new ServiceHost(agent);
                _host.AddServiceEndpoint(typeof(IAgent), AgentBinding.CreateBinding(), Urls.UploadAgentUrl);
                _host.Open();
            }

            public Service(ObraLioHost host, ICrossHostContext context)
            {
                _obraLioHost = host;
                _obraLioHost.OpenHost(context);
            }

            public Monitor Monitor { get; } = new Monitor();

            public IAgent Connect()
            {
                _factory = new DuplexChannelFactory<IAgent>(new InstanceContext(Monitor), AgentBinding.CreateBinding(),
                    new EndpointAddress(Urls.UploadAgentUrl));
                _channel = _factory.CreateChannel();
                _channel.Connect();
                return _channel;
            }

            public void Dispose()
            {
                // Mono's net.tcp duplex Close waits out its timeout, so the channel is aborted.
                (_channel as IClientChannel)?.Abort();
                _factory?.Abort();
                _host?.Abort();
                _obraLioHost?.CloseHost();
            }
        }

        // An agent that takes the pause but never calls BackupQueuePaused back.
        private sealed class UnconfirmingAgent : Agent, IAgent
        {
            public UnconfirmingAgent() : base(new EventBus()) { }

            public ManualResetEvent PauseTaken { get; } = new ManualResetEvent(false);

            public new void PauseBackupQueue(long autoResumeTimeMs) => PauseTaken.Set();
        }

        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
        private sealed class Monitor : IAgentMonitor
        {
            private readonly BlockingCollection<string> _calls = new BlockingCollection<string>();
            private readonly ConcurrentQueue<string> _seen = new ConcurrentQueue<string>();

            public string Next()
            {
                string call;
                Assert.True(_calls.TryTake(out call, Wait), "no callback came after: " + string.Join(", ", _seen));
                _seen.Enqueue(call);
                return call;
            }

            public string NextStartingWith(string prefix)
            {
                string call;
                do call = Next(); while (!call.StartsWith(prefix));
                return call;
            }

            public void BackupSessionStarted(BackupType type, string username) => _calls.Add($"BackupSessionStarted {type} {username}");
            public void BackupSessionRunning(BackupType type, string username) => _calls.Add($"BackupSessionRunning {type} {username}");

            public AfterCompleteActions BackupSessionCompleted(BackupType type, string username, string error)
            {
                _calls.Add($"BackupSessionCompleted {type} {username} {error}");
                return AfterCompleteActions.None;
            }

            public void StatusChanged(AgentStatus status) => _calls.Add($"StatusChanged {status}");
            public void BackupQueuePaused() => _calls.Add("BackupQueuePaused");
            public void BackupQueueResumed() => _calls.Add("BackupQueueResumed");
            public void SetBackupSummary(BackupSummary summary) => _calls.Add("SetBackupSummary");
            public void Notify(MessageType messageType, string message) => _calls.Add($"Notify {messageType} {message}");
            public void FileStarted(string file, long fileSize, FileStatus fileStatus) { }
            public void BytesProcessed(long chunkSize) { }
            public void BytesUploaded(long chunkSize) { }
            public void Uploaded(string filePath, long fileSize) { }
            public void FileFailed(string filePath, long fileSize) { }
            public void FileStatus(string file, FileStatus status) { }
            public void UnchangedFiles(long filesCount, long filesSize) { }
            public void Ping(BackupStateCounters statistics) { }
            public void UploadedFileFailed(long size) { }
            public void SetBytesToProcess(long size) { }
            public void DatabaseUploaded(string name) { }
            public void FileProcessed(string name, long size) { }
            public void DatabaseUnavailable(string dbName) { }
            public void NotifyBackupStateChanged(BackupStateCounters statistics) { }
            public void NotifyInstantSpeedChanged(long avgSpeedPerSecond) { }
        }
    }
}
