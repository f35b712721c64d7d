using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Operations.Logger;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Engines;
using VALSAFEN.Client.Core.Engines.Backup.BackupPerforming;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Events.Notifications;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio
{
    /// <summary>
    /// The IAgent service of the backup agent: one instance serves every client (InstanceContextMode.Single).
    /// Backup requests wait in a BackupRequestQueue and run one at a time on a worker thread; the
    /// engine's events on the agent event bus go to every connected IAgentMonitor. The engine that
    /// runs a request and the settings reloads are wired in Agent.Host.cs.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true)]
    public partial class Agent : Logged, IAgent
    {
        #region Fields

        private readonly object _sync = new object();
        private readonly object _callbackSync = new object();
        private readonly IEventBus _eventBus;
        private readonly List<IAgentMonitor> _monitors = new List<IAgentMonitor>();
        private readonly List<string> _failedFiles = new List<string>();
        private BackupRequestQueue _queue = new BackupRequestQueue();
        private RunningBackup _current;
        private bool _queuePaused;
        private bool _shuttingDown;
        private Thread _worker;
        private Timer _autoResumeTimer;
        private AgentStatus _lastStatus = AgentStatus.Idle;

        #endregion

        #region Construction

        public Agent(IEventBus agentEventBus)
        {
            _eventBus = Guard.AgainstNull(agentEventBus, nameof(agentEventBus));

            _eventBus.Event<BackupSummaryEvent>().Subscribe(OnBackupSummary);
            _eventBus.Event<Info>().Subscribe(OnInfo);
            _eventBus.Event<Warn>().Subscribe(OnWarn);
            _eventBus.Event<Error>().Subscribe(OnError);
            _eventBus.Event<FileStarted>().Subscribe(OnFileStarted);
            _eventBus.Event<FileStatusChanged>().Subscribe(OnFileStatusChanged);
            _eventBus.Event<FilesUnchanged>().Subscribe(OnFilesUnchanged);
            _eventBus.Event<FileProcessed>().Subscribe(OnFileProcessed);
            _eventBus.Event<BytesUploaded>().Subscribe(OnBytesUploaded);
            _eventBus.Event<BytesToProcess>().Subscribe(OnBytesToProcess);
            _eventBus.Event<UploadedFileFailed>().Subscribe(OnUploadedFileFailed);
            _eventBus.Event<InstantSpeedChanged>().Subscribe(OnInstantSpeedChanged);
            _eventBus.Event<DatabaseUnavailable>().Subscribe(OnDatabaseUnavailable);
        }

        #endregion

        #region Life time (called by the host)

        /// <summary>
        /// Takes back the requests stored by the last Uninitialize or SoftRestart and starts the
        /// worker that runs the queue.
        /// </summary>
        public void Initialize()
        {
            var restored = BackupRequestQueue.Restore();
            lock (_sync)
            {
                foreach (var request in _queue.ToArray())
                    restored.Enqueue(request);
                _queue = restored;
                _shuttingDown = false;
                _worker = new Thread(ProcessQueue) { IsBackground = true, Name = "Backup queue" };
                _worker.Start();
                Monitor.PulseAll(_sync);
            }
            Log.Info("Agent initialized, {0} request(s) queued.", restored.ToArray().Length);
            NotifyStatus();
        }

        /// <summary>
        /// Cancels the running backup and lets the worker end; the queue stays for Uninitialize to
        /// store.
        /// </summary>
        public void ServiceShutDown()
        {
            lock (_sync)
            {
                _shuttingDown = true;
                _current?.Cancel();
                Monitor.PulseAll(_sync);
            }
        }

        /// <summary>
        /// Waits for the worker and stores what is still queued, the interrupted request first, so
        /// that the next start runs them.
        /// </summary>
        public void Uninitialize()
        {
            ServiceShutDown();
            _worker?.Join();
            lock (_sync)
            {
                var interrupted = _current?.Request;
                if (interrupted != null || _queue.Any())
                    _queue.Store(interrupted);
            }
            UninitializeEngine();
        }

        partial void UninitializeEngine();

        #endregion

        #region IAgent

        public void Connect()
        {
            var monitor = OperationContext.Current.GetCallbackChannel<IAgentMonitor>();
            RunningBackup current;
            lock (_sync)
            {
                if (!_monitors.Contains(monitor))
                    _monitors.Add(monitor);
                current = _current;
            }
            lock (_callbackSync)
            {
                Call(monitor, m => m.StatusChanged(GetStatus()));
                if (current != null)
                    Call(monitor, m => m.BackupSessionRunning(current.Request.Type, current.Request.Credo?.Login));
            }
        }

        public void Disconnect()
        {
            var monitor = OperationContext.Current.GetCallbackChannel<IAgentMonitor>();
            lock (_sync)
                _monitors.Remove(monitor);
        }

        public void NewBackupRequest(Request req)
        {
            Log.Info("New backup request {0} for {1} from {2}", req.Type, req.Credo?.Login, req.CallingProcessName);
            lock (_sync)
            {
                _queue.Enqueue(req);
                Monitor.PulseAll(_sync);
            }
            NotifyStatus();
        }

        public void CleanupCache(CleanupCacheRequest req)
        {
            CleanupCacheWithEngine(req);
        }

        partial void CleanupCacheWithEngine(CleanupCacheRequest req);

        public bool IsIdle()
        {
            lock (_sync)
                return _current == null && !_queue.Any();
        }

        public void CancelBackup()
        {
            lock (_sync)
                _current?.Cancel();
            NotifyStatus();
        }

        public void CancelBackups(string userName)
        {
            lock (_sync)
            {
                _queue.Clear(userName);
                if (_current != null && (string.IsNullOrEmpty(userName) || _current.Request.Credo?.Login == userName))
                    _current.Cancel();
            }
            NotifyStatus();
        }

        /// <summary>
        /// Pauses the running backup at its next cancellation check; with nothing running, the
        /// queue is paused instead, so that no backup starts until ResumeBackup.
        /// </summary>
        public void PauseBackup()
        {
            lock (_sync)
            {
                if (_current != null)
                    _current.Pause();
                else
                    _queuePaused = true;
            }
            NotifyStatus();
        }

        public void ResumeBackup()
        {
            lock (_sync)
            {
                _current?.Resume();
                _queuePaused = false;
                Monitor.PulseAll(_sync);
            }
            NotifyStatus();
        }

        public FileGroup[] GetFailedFiles()
        {
            lock (_failedFiles)
                return _failedFiles.Count == 0
                    ? new FileGroup[0]
                    : new[] { new FileGroup(FileStatus.Fail.ToString(), _failedFiles) };
        }

        /// <summary>
        /// Checks by writing and removing a probe file in the directory with the agent's rights.
        /// </summary>
        public bool ProcessHasWritePermission(ProcessHasWritePermissionRequest request)
        {
            try
            {
                var probe = Path.Combine(request.DirectoryPath, Path.GetRandomFileName());
                using (File.Create(probe, 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Info("No write permission to {0} for process {1}: {2}", request.DirectoryPath, request.ProcessId, ex.Message);
                return false;
            }
        }

        public void ReloadThrottlingSettings()
        {
            ReloadThrottlingSettingsOfEngine();
        }

        partial void ReloadThrottlingSettingsOfEngine();

        public void ReloadSchedulingSettings()
        {
            ReloadSchedulingSettingsOfEngine();
        }

        partial void ReloadSchedulingSettingsOfEngine();

        public AgentStatus GetStatus()
        {
            lock (_sync)
            {
                if (_current != null)
                    return _current.IsCanceled() ? AgentStatus.Cancel : _current.IsPaused ? AgentStatus.Paused : AgentStatus.Running;
                if (_queuePaused)
                    return AgentStatus.QueuePaused;
                return _queue.Any() ? AgentStatus.Queuing : AgentStatus.Idle;
            }
        }

        /// <summary>
        /// Stores the queue with scheduleRequest first and ends the running backup; the queue is
        /// taken back by the next Initialize (the service start that the service schedules for itself).
        /// </summary>
        public void SoftRestart(Request scheduleRequest)
        {
            Log.Info("Soft restart requested");
            lock (_sync)
            {
                _queue.Store(scheduleRequest);
                _queue.Clear();
                _current?.Cancel();
            }
            NotifyStatus();
        }

        public void PauseBackupQueue(long autoResumeTimeMs)
        {
            lock (_sync)
            {
                _queuePaused = true;
                _autoResumeTimer?.Dispose();
                _autoResumeTimer = autoResumeTimeMs > 0
                    ? new Timer(_ => ResumeBackupQueue(), null, autoResumeTimeMs, Timeout.Infinite)
                    : null;
            }
            CallMonitors(m => m.BackupQueuePaused());
            NotifyStatus();
        }

        public void ResumeBackupQueue()
        {
            lock (_sync)
            {
                _autoResumeTimer?.Dispose();
                _autoResumeTimer = null;
                _queuePaused = false;
                Monitor.PulseAll(_sync);
            }
            CallMonitors(m => m.BackupQueueResumed());
            NotifyStatus();
        }

        public IReadOnlyCollection<Request> GetQueue()
        {
            lock (_sync)
                return _queue.ToArray();
        }

        public void PullRemotePolicies()
        {
            PullRemotePoliciesWithEngine();
        }

        partial void PullRemotePoliciesWithEngine();

        #endregion

        #region Queue

        private void ProcessQueue()
        {
            while (true)
            {
                WaitForPowerStatus();
                RunningBackup backup;
                lock (_sync)
                {
                    while (!_shuttingDown && (_queuePaused || !_queue.Any()))
                        Monitor.Wait(_sync);
                    if (_shuttingDown)
                        return;
                    backup = _current = new RunningBackup(_queue.Dequeue());
                }

                RunBackup(backup);

                lock (_sync)
                {
                    if (_shuttingDown)
                        return;
                    _current = null;
                }
                NotifyStatus();
            }
        }

        partial void WaitForPowerStatus();

        partial void CreatePerformer(Request request, ICancellation cancellation, ref IBackupPerformer performer);

        private void RunBackup(RunningBackup backup)
        {
            var request = backup.Request;
            var login = request.Credo?.Login;
            string error = null;
            lock (_failedFiles)
                _failedFiles.Clear();

            Log.Info("Backup {0} for {1} started", request.Type, login);
            NotifyStatus();
            CallMonitors(m => m.BackupSessionStarted(request.Type, login));
            try
            {
                IBackupPerformer performer = null;
                CreatePerformer(request, backup, ref performer);
                if (performer == null)
                    throw new NotSupportedException($"No backup engine for {request.Type} here.");
                performer.RunBackup();
            }
            catch (OperationCanceledException)
            {
                Log.Info("Backup {0} for {1} canceled", request.Type, login);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Backup {0} for {1} failed", request.Type, login);
                error = ex.Message;
            }

            var actions = CallMonitors(m => m.BackupSessionCompleted(request.Type, login, error));
            Log.Info("Backup {0} for {1} completed{2}", request.Type, login, error == null ? "" : ": " + error);

            var action = actions.FirstOrDefault(a => a != AfterCompleteActions.None);
            if (action == AfterCompleteActions.SoftRebootRepeatLastBackup || action == AfterCompleteActions.SoftStopRepeatLastBackup)
                Task.Factory.StartNew(() => SoftRestart(request));
            else if (action != AfterCompleteActions.None)
                Task.Factory.StartNew(() => SoftRestart(null));
        }

        #endregion

        #region Monitors

        private void NotifyStatus()
        {
            lock (_callbackSync)
            {
                AgentStatus status;
                lock (_sync)
                {
                    status = GetStatus();
                    if (status == _lastStatus)
                        return;
                    _lastStatus = status;
                }
                CallMonitors(m => m.StatusChanged(status));
            }
        }

        /// <summary>
        /// One callback at a time, so each monitor channel gets its calls in order. A monitor whose
        /// call fails has gone away and is dropped.
        /// </summary>
        private List<T> CallMonitors<T>(Func<IAgentMonitor, T> call)
        {
            lock (_callbackSync)
            {
                IAgentMonitor[] monitors;
                lock (_sync)
                    monitors = _monitors.ToArray();
                var answers = new List<T>();
                foreach (var monitor in monitors)
                    Call(monitor, m => answers.Add(call(m)));
                return answers;
            }
        }

        private void CallMonitors(Action<IAgentMonitor> call)
        {
            CallMonitors<bool>(m => { call(m); return true; });
        }

        private void Call(IAgentMonitor monitor, Action<IAgentMonitor> call)
        {
            try
            {
                call(monitor);
            }
            catch (Exception ex)
            {
                Log.Warn("Monitor dropped: {0}", ex.Message);
                lock (_sync)
                    _monitors.Remove(monitor);
            }
        }

        private void OnBackupSummary(BackupSummary summary) => CallMonitors(m => m.SetBackupSummary(summary));
        private void OnInfo(string message) => CallMonitors(m => m.Notify(MessageType.Info, message));
        private void OnWarn(string message) => CallMonitors(m => m.Notify(MessageType.Warning, message));
        private void OnError(string message) => CallMonitors(m => m.Notify(MessageType.Error, message));
        private void OnFileStarted(string file, long size, FileStatus status) => CallMonitors(m => m.FileStarted(file, size, status));
        private void OnFilesUnchanged(long count, long size) => CallMonitors(m => m.UnchangedFiles(count, size));
        private void OnFileProcessed(string file, long size) => CallMonitors(m => m.FileProcessed(file, size));
        private void OnBytesUploaded(long size) => CallMonitors(m => m.BytesUploaded(size));
        private void OnBytesToProcess(long size) => CallMonitors(m => m.SetBytesToProcess(size));
        private void OnUploadedFileFailed(long size) => CallMonitors(m => m.UploadedFileFailed(size));
        private void OnInstantSpeedChanged(long speed) => CallMonitors(m => m.NotifyInstantSpeedChanged(speed));
        private void OnDatabaseUnavailable(string name) => CallMonitors(m => m.DatabaseUnavailable(name));

        private void OnFileStatusChanged(string file, FileStatus status)
        {
            if (status == FileStatus.Fail)
                lock (_failedFiles)
                    _failedFiles.Add(file);
            CallMonitors(m => m.FileStatus(file, status));
        }

        #endregion

        /// <summary>
        /// The request being run and its player: Cancel ends it, Pause holds it at its next
        /// cancellation check until Resume.
        /// </summary>
        private sealed class RunningBackup : ICancellation
        {
            private readonly ManualResetEventSlim _running = new ManualResetEventSlim(true);
            private volatile bool _canceled;

            public RunningBackup(Request request)
            {
                Request = request;
            }

            public Request Request { get; }

            public bool IsPaused => !_running.IsSet;

            public void Pause() => _running.Reset();

            public void Resume() => _running.Set();

            public void Cancel()
            {
                _canceled = true;
                _running.Set();
            }

            public bool IsCanceled() => _canceled;

            public void ThrowIfCancellationRequested()
            {
                _running.Wait();
                if (_canceled)
                    throw new OperationCanceledException();
            }
        }
    }
}
