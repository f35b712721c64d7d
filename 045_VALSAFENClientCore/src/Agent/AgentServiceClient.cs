/*
 * Keeps a duplex WCF channel open to a local agent service and forwards commands to it. Init
 * starts a background connect and a 5-second retry timer, and commands also reconnect on demand
 * through EnsureConnected. The agent calls back through the nested callback class, which updates
 * the running-backups list and the pause event shared with the command methods. Channel open and
 * fault events start and stop the timer and raise the connection events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Operations;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Contracts.Shared;
using DorbeVex.ObraLio.Contracts;
using Context = System.Context;

namespace VALSAFEN.Client.Core.Agent
{
    /// <summary>
    /// Subscribes to NewAccountCreatedMessage through the event aggregator in Init, so policy pulls
    /// for new accounts only start after Init.
    /// </summary>
    public class AgentServiceClient : IAgentServiceClient,
        Caliburn.Micro.IHandle<NewAccountCreatedMessage>
    {
        private const string ObraLioProcessName = "ObraLio.Service";
        private readonly object _syncTimer = new object();
        private readonly object _syncBackups = new object();
        /// <summary>
        /// Pairs of user name and backup type reported by the agent, guarded by _syncBackups and
        /// emptied whenever the channel faults.
        /// </summary>
        private readonly List<Tuple<string, BackupType>> _runningBackups = new List<Tuple<string, BackupType>>();
        /// <summary>
        /// Released either by the agent's BackupQueuePaused callback or by PipeFaulted, which is
        /// what lets PauseBackupQueue stop waiting.
        /// </summary>
        private readonly AutoResetEvent _backupQueuePausedAre = new AutoResetEvent(false);

        /// <summary>
        /// Built through Factory on the first read of Instance, so setting Factory afterwards no
        /// longer changes Instance.
        /// </summary>
        private static readonly Lazy<IAgentServiceClient> _instance =
            new Lazy<IAgentServiceClient>(() => Factory.CreateAgentServiceClient());

        private static IAgentServiceClientFactory _factory;

        private readonly IAgentMonitor _callback;

        private Timer _connectionTimer;
        private IAgent _pipe;
        private DuplexChannelFactory<IAgent> _pipeFactory;
        private readonly object _syncConnect = new object();

        public event EventHandler ConnectionEstablished;
        public event EventHandler ConnectionLost;
        public event Action<string, BackupType> BackupRunning;
        public event EventHandler<BackupCompletedEventArgs> BackupCompleted;

        public static IAgentServiceClientFactory Factory
        {
            // Without a set factory, every read creates a fresh default factory instead of caching
            // one.
            get { return _factory ?? new AgentServiceClientFactory(); }
            set { _factory = value; }
        }

        public static IAgentServiceClient Instance
        {
            get { return _instance.Value; }
        }

        public AgentServiceClient()
        {
            // One callback object serves every channel factory that Connect creates, so agent
            // calls always reach this instance.
            _callback = new AgentClientCallback(this);
        }

        public void Init()
        {
            // Runs Connect on a pool thread so Init returns at once, and EndInvoke completes the
            // asynchronous call.
            var connectTask = new AsyncMethodCaller(Connect);
            connectTask.BeginInvoke(ar => connectTask.EndInvoke(ar), null);
            
            // Started even while the first connect is still running, so a failed attempt is
            // retried; a successful open stops it.
            StartCheckTimer();

            Context.I.LogManager.EventAggregator.Subscribe(this);
        }

        private void OnConnectionEstablished()
        {
            ConnectionEstablished?.Invoke(this, EventArgs.Empty);
        }

        private void OnConnectionLost()
        {
            // Cleared before the event is raised, so ConnectionLost handlers already read an empty
            // RunningBackups.
            lock (_syncBackups)
            {
                _runningBackups.Clear();
            }

            ConnectionLost?.Invoke(this, EventArgs.Empty);
        }

        private void OnBackupRunning(string arg1, BackupType arg2)
        {
            // Null or empty user names are not recorded, but subscribers are still notified.
            if (!string.IsNullOrEmpty(arg1))
            {
                lock (_syncBackups)
                {
                    _runningBackups.Add(Tuple.Create(arg1, arg2));
                }
            }

            BackupRunning?.Invoke(arg1, arg2);
        }

        private AfterCompleteActions OnBackupCompleted(string userName, BackupType backupType)
        {
            if (!string.IsNullOrEmpty(userName))
            {
                lock (_syncBackups)
                {
                    // Matches names case-insensitively and removes every entry whose type bits are
                    // contained in the completed type: if the completed value is 3, entries of
                    // type 1 and type 2 for that user both go, and an entry of value 0 always
                    // goes.
                    _runningBackups.RemoveAll(
                        t =>
                            t.Item1.Equals(userName, StringComparison.OrdinalIgnoreCase) &&
                            backupType.HasFlag(t.Item2));
                }
            }

            var arg = new BackupCompletedEventArgs(userName, backupType);
            BackupCompleted?.Invoke(this, arg);
            // Handlers may set AfterCompleteAction on the shared args, and the value left there
            // after the last handler is returned to the agent.
            return arg.AfterCompleteAction;
        }

        private void StartCheckTimer()
        {
            lock (_syncTimer)
            {
                if (_connectionTimer == null)
                {
                    // First tick after 5 seconds, then every 5 seconds; the null check keeps
                    // repeated calls from stacking timers.
                    _connectionTimer = new Timer(OnCheckConnectionTick, null, 5000, 5000);
                }
            }
        }

        private void StopCheckTimer()
        {
            lock (_syncTimer)
            {
                if (_connectionTimer != null)
                {
                    _connectionTimer.Dispose();
                    _connectionTimer = null;
                }
            }
        }

        public bool IsConnected
        {
            get { return !IsDisconnected; }
        }

        public bool IsDisconnected
        {
            get
            {
                var obj = _pipe as IClientChannel;
                // A channel that is Created, Closing, Closed or Faulted counts as disconnected, as
                // does having no channel yet.
                return obj == null || obj.State != CommunicationState.Opened && obj.State != CommunicationState.Opening;
            }
        }

        public IEnumerable<Tuple<string, BackupType>> RunningBackups
        {
            get
            {
                lock (_syncBackups)
                {
                    // Returns a copy taken under the lock, so callers can enumerate while
                    // callbacks keep changing the list.
                    return _runningBackups.ToArray();
                }
            }
        }

        public IReadOnlyCollection<Request> GetQueue()
        {
            // Each forwarding method either reaches the agent or throws AgentOfflineException from
            // EnsureConnected.
            EnsureConnected();
            return _pipe.GetQueue();
        }
        
        public void PullRemotePolicies()
        {
            EnsureConnected();
            _pipe.PullRemotePolicies();
        }
        
        public void CleanupCache(CleanupCacheRequest request)
        {
            EnsureConnected();
            _pipe.CleanupCache(request);
            
        }

        public void CancelBackups(string userName)
        {
            using (var operation = this.Operation(0L, "CancelBackups"))
            {
                // If no local ObraLio.Service process runs, nothing is sent and nothing throws;
                // the call is only logged.
                if (Process.GetProcessesByName(ObraLioProcessName).Any())
                {
                    EnsureConnected();
                    _pipe.CancelBackups(userName);
                }
                else
                {
                    operation.Info("Running ObraLio was not found");
                }
            }
        }

        public bool ProcessHasWritePermission(ProcessHasWritePermissionRequest request)
        {
            EnsureConnected();
            return _pipe.ProcessHasWritePermission(request);
        }
        
        public void ReloadThrottlingSettings()
        {
            EnsureConnected();
            _pipe.ReloadThrottlingSettings();
        }

        public void ReloadSchedulingSettings()
        {
            EnsureConnected();
            _pipe.ReloadSchedulingSettings();
        }

        public void PauseBackupQueue(long autoResumeTimeMs)
        {
            using (var operation = this.Operation(0L, "PauseBackupQueue"))
            {
                if (Process.GetProcessesByName(ObraLioProcessName).Any())
                {
                    EnsureConnected();
                    // Cleared before sending, so an earlier fault or pause signal cannot end the
                    // wait below at once.
                    _backupQueuePausedAre.Reset();
                    _pipe.PauseBackupQueue(autoResumeTimeMs);
                    operation.Info("Pause request was sent. Waiting for confirmation...");
                    // Waits until the agent calls BackupQueuePaused back or the channel faults; a
                    // pause the dropped agent never confirmed is reported as an offline agent.
                    _backupQueuePausedAre.WaitOne();
                    if (IsDisconnected)
                    {
                        throw new AgentOfflineException();
                    }
                }
                else
                {
                    operation.Info("Running ObraLio was not found");
                }
            }
        }

        public void ResumeBackupQueue()
        {
            // Unlike cancel and pause, a missing process here returns silently without logging.
            if (!Process.GetProcessesByName(ObraLioProcessName).Any())
            {
                return;
            }

            EnsureConnected();
            _pipe.ResumeBackupQueue();
        }

        private void OnBackupQueueResumed()
        {
        }

        private void OnBackupQueuePaused()
        {
            _backupQueuePausedAre.Set();
        }

        private void EnsureConnected()
        {
            // Connect swallows its own failures, so the second check is what decides whether the
            // caller gets an exception.
            if (IsDisconnected)
            {
                Connect();
            }

            if (IsDisconnected)
            {
                throw new AgentOfflineException();
            }
        }

        /// <summary>
        /// Runs on a timer thread; the lock inside Connect serializes it with on-demand connects
        /// from command calls.
        /// </summary>
        private void OnCheckConnectionTick(object state)
        {
            if (IsDisconnected)
            {
                Connect();
            }
        }

        private void Connect()
        {
            lock (_syncConnect)
            {
                // Rechecked under the lock because another thread may have connected while this
                // one waited.
                if (!IsDisconnected)
                {
                    return;
                }

                // A new factory per attempt, so a failed attempt can abort it without touching the
                // channel in use.
                var pipe = new DuplexChannelFactory<IAgent>(_callback, AgentBinding.CreateBinding(),
                    new EndpointAddress(Urls.UploadAgentUrl));
                pipe.SetMaxObjectItemsInGraph(int.MaxValue);
                IAgent clientPipe = null;
                try
                {
                    clientPipe = pipe.CreateChannel();
                    var comPipe = clientPipe as ICommunicationObject;
                    // Channels are expected to be IClientChannel, which also makes the
                    // ICommunicationObject cast below non-null.
                    if (!(clientPipe is IClientChannel))
                    {
                        throw new InvalidOperationException("Channel is not a client channel");
                    }

                    // Handlers go on before Open so this open's Opened event is seen and a later
                    // fault restarts the timer.
                    comPipe.Faulted += PipeFaulted;
                    comPipe.Opened += PipeOpened;
                    comPipe.Open();

                    StopCheckTimer();

                    // The new channel replaces _pipe only after the agent's Connect call succeeds,
                    // so a failure leaves the previous channel in place.
                    clientPipe.Connect();
                    var oldFactory = _pipeFactory;
                    var oldPipe = _pipe as ICommunicationObject;
                    _pipe = clientPipe;
                    _pipeFactory = pipe;
                    if (oldPipe != null)
                    {
                        // The replaced channel and factory are aborted only after the swap, so
                        // IsDisconnected never sees a gap.
                        oldPipe.Abort();
                    }
                    if (oldFactory != null)
                    {
                        oldFactory.Abort();
                    }
                }
                catch (Exception)
                {
                    // Handlers are detached so the discarded channel no longer reaches this
                    // client. Failures are not rethrown, so callers only see them through
                    // IsDisconnected, and the timer retries in 5 seconds.
                    var failedPipe = clientPipe as ICommunicationObject;
                    if (failedPipe != null)
                    {
                        failedPipe.Faulted -= PipeFaulted;
                        failedPipe.Opened -= PipeOpened;
                        failedPipe.Abort();
                    }
                    pipe.Abort();
                    StartCheckTimer();
                }
            }
        }

        private void PipeOpened(object sender, EventArgs e)
        {
            StopCheckTimer();
            OnConnectionEstablished();
        }

        private void PipeFaulted(object sender, EventArgs e)
        {
            var pipe = sender as IClientChannel;
            if (pipe != null)
            {
                // The faulted channel stays referenced as _pipe until the next successful connect,
                // so its handlers are removed here.
                pipe.Faulted -= PipeFaulted;
                pipe.Opened -= PipeOpened;
            }

            StartCheckTimer();
            // Wakes a waiting PauseBackupQueue, which then sees IsDisconnected and throws
            // AgentOfflineException.
            _backupQueuePausedAre.Set();
            OnConnectionLost();
        }

        public void Handle(NewAccountCreatedMessage message)
        {
            using (var operation = this.Operation("Handle NewAccountCreatedMessage"))
            {
                try
                {
                    // Failures, including an offline agent, are logged and not rethrown to the
                    // publisher.
                    PullRemotePolicies();
                }
                catch (Exception ex)
                {
                    operation.Error(ex);
                }
            }
        }

        /// <summary>
        /// Only session start, running, completion and queue pause or resume change client state;
        /// every other agent notification is accepted and ignored.
        /// </summary>
        private sealed class AgentClientCallback : IAgentMonitor
        {
            private readonly AgentServiceClient _client;

            public AgentClientCallback(AgentServiceClient client)
            {
                _client = client;
            }

            void IAgentMonitor.BackupSessionStarted(BackupType type, string username)
            {
                // Start and running both add an entry, so one session can appear twice;
                // completion's RemoveAll then clears both.
                _client.OnBackupRunning(username, type);
            }

            public void BackupSessionRunning(BackupType type, string username)
            {
                _client.OnBackupRunning(username, type);
            }

            AfterCompleteActions IAgentMonitor.BackupSessionCompleted(BackupType type, string username, string error)
            {
                // The error text is dropped; subscribers learn only user and type.
                return _client.OnBackupCompleted(username, type);
            }

            void IAgentMonitor.FileStarted(string file, long fileSize, FileStatus fileStatus)
            {
            }

            void IAgentMonitor.BytesProcessed(long chunkSize)
            {
            }

            void IAgentMonitor.BytesUploaded(long chunkSize)
            {
            }

            void IAgentMonitor.Uploaded(string filePath, long fileSize)
            {
            }

            void IAgentMonitor.FileFailed(string filePath, long fileSize)
            {
            }

            void IAgentMonitor.FileStatus(string file, FileStatus status)
            {
            }

            void IAgentMonitor.UnchangedFiles(long filesCount, long filesSize)
            {
            }

            void IAgentMonitor.SetBackupSummary(BackupSummary summary)
            {
            }

            void IAgentMonitor.Notify(MessageType messageType, string message)
            {
            }

            void IAgentMonitor.StatusChanged(AgentStatus status)
            {
            }

            void IAgentMonitor.Ping(BackupStateCounters statistics)
            {
            }

            void IAgentMonitor.UploadedFileFailed(long size)
            {
            }

            void IAgentMonitor.SetBytesToProcess(long size)
            {
            }

            void IAgentMonitor.DatabaseUploaded(string name)
            {
            }

            void IAgentMonitor.FileProcessed(string name, long size)
            {
            }

            void IAgentMonitor.DatabaseUnavailable(string dbName)
            {
            }

            public void NotifyBackupStateChanged(BackupStateCounters statistics)
            {
            }

            public void NotifyInstantSpeedChanged(long avgSpeedPerSecond)
            {
            }

            public void BackupQueuePaused()
            {
                _client.OnBackupQueuePaused();
            }

            public void BackupQueueResumed()
            {
                _client.OnBackupQueueResumed();
            }
        }
    }
}
