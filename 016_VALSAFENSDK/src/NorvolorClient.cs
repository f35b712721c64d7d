/*
 * Runs the client side of a duplex WCF connection to the backup service. Request methods forward
 * over one shared channel held in _pipe. The service's callbacks arrive through NestedCallback and
 * are raised again as this class's events. Connect builds the channel with CreateBinding and
 * retries while the endpoint is missing; Disconnect closes it, and both run under _syncTimer. When
 * reconnection is on, a one-shot timer, started by the constructor or by a channel fault, calls
 * Connect every 3 seconds until it succeeds and is then stopped. The static Execute helpers wrap
 * connect, sign-in, a caller action and sign-out in one disposable client.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using VALSAFEN.SDK.Contracts;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup.Scheduling;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.ScanNtfs;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.SDK.Contracts.DataContracts.Responses;
using VALSAFEN.SDK.Logging;
using VALSAFEN.SDK.Tools.Listeners;
using VALSAFEN.SDK.Tools.Listeners.AggregatedListeners;

namespace VALSAFEN.SDK
{
    /// <summary>
    /// Implements both the request contract and the listener surface over one channel. Connection
    /// state lives in _pipe, and reconnection is driven by _timer; both are coordinated through the
    /// _syncTimer lock.
    /// </summary>
    [ServiceBehavior(AddressFilterMode = AddressFilterMode.Any)]
    public class NorvolorClient : INorvolorClient, INorvolorSdk, INorvolorSdkListener, IDisposable
    {
        /// <summary>
        /// The callback object handed to every DuplexChannelFactory this client creates, so each
        /// reconnected channel delivers callbacks into the same events.
        /// </summary>
        private readonly INorvolorSdkCallback _nestedCallback;
        private readonly string _pipeUrl;
        private readonly bool _reconnectInCaseConnectionLost;
        /// <summary>
        /// Caches the subscribe response per identity, so repeated SubscribeCallback calls for one
        /// identity reach the service only once until UnsubscribeCallback removes the entry.
        /// </summary>
        private readonly ConcurrentDictionary<IdentityContract, SubscribeCallbackResponse> _callbackRequests =
            new ConcurrentDictionary<IdentityContract, SubscribeCallbackResponse>();

        /// <summary>
        /// Guards _timer and serialises Connect, Disconnect and Dispose. Monitor locks are
        /// reentrant, so Connect can call StopCheckTimer while holding it.
        /// </summary>
        private readonly object _syncTimer = new object();
        /// <summary>
        /// Volatile because the forwarding methods and IsConnected read it without the lock, while
        /// Connect and Disconnect write it under the lock.
        /// </summary>
        private volatile INorvolorSdk _pipe;

        private Timer _timer;

        public NorvolorClient(
            string pipeUrl = "net.pipe://localhost/ObraLioOnlineBackupService/sdk",
            bool reconnectInCaseConnectionLost = true)
        {
            SDKLogManager.Log.Info(
                "New NorvolorClient instance.\r\nPipeUrl: {0}\r\nReconnectInCaseConnectionLost{1}", pipeUrl,
                reconnectInCaseConnectionLost);

            // Logging happens before validation, so a rejected null, empty or whitespace URL still
            // leaves a log entry.
            if (string.IsNullOrWhiteSpace(pipeUrl)) throw new ArgumentNullException(nameof(pipeUrl));


            _pipeUrl = pipeUrl;
            _reconnectInCaseConnectionLost = reconnectInCaseConnectionLost;
            _nestedCallback = new NestedCallback(this);
            // The timer is created with a due time of 0, so the first connect attempt starts at
            // once on a thread-pool thread. With reconnection off, the caller must call Connect
            // itself.
            if (_reconnectInCaseConnectionLost)
                StartCheckTimer();
        }

        public event EventHandler PipeConnectionEstablished;
        public event EventHandler PipeConnectionLost;
        public event Action<JobSessionContract> JobStarted;
        public event Action<JobSessionContract> JobProgress;
        public event Action<JobSessionContract> JobCompleted;
        public event Action<JobEventsContract> JobEvents;
        public event Action<ServerAuthTokenExpiredContract> ServerAuthTokenExpired;
        public event Func<string, bool> IsBackupAllowed;
        public event Func<string, IsFileInfectedResponse> IsFileInfected;
        public event Func<bool> IsScanForInfectionEnabled;

        public bool IsConnected
        {
            get
            {
                // Reads the volatile field once, so the null check and the state check see the
                // same channel even if Connect or Disconnect swaps it meanwhile.
                var pipe = _pipe;
                return pipe != null && ((IClientChannel) pipe).State == CommunicationState.Opened;
            }
        }

        public TraceListener Tracer { get; set; }

        /// <summary>
        /// Each request method here forwards straight to the current channel. Before Connect or
        /// after Disconnect, _pipe is null and the call throws NullReferenceException. After a
        /// fault, calls reach the faulted channel and throw until the reconnect timer replaces it.
        /// </summary>
        public SignInResponse SignIn(SignInRequest request)
            => _pipe.SignIn(request);

        public SignOutResponse SignOut(SignOutRequest request)
            => _pipe.SignOut(request);

        public GetJobSessionResponse GetJobSession(GetJobSessionRequest request)
            => _pipe.GetJobSession(request);

        public GetJobSessionsResponse GetJobSessions(GetJobSessionsRequest request)
            => _pipe.GetJobSessions(request);

        public GetRecoveryItemsResponse GetRecoveryItems(GetRecoveryItemsRequest request)
            => _pipe.GetRecoveryItems(request);

        public GetOnlineBackupSettingsResponse GetOnlineBackupSettings(GetOnlineBackupSettingsRequest request)
            => _pipe.GetOnlineBackupSettings(request);

        public SetOnlineBackupSettingsResponse SetOnlineBackupSettings(SetOnlineBackupSettingsRequest request)
            => _pipe.SetOnlineBackupSettings(request);

        public OnlineBackupJobSessionContract RunOnlineBackupJob(RunOnlineBackupJobRequest request)
            => _pipe.RunOnlineBackupJob(request);

        public CancelOnlineBackupResponse CancelOnlineBackup(CancelOnlineBackupRequest request)
            => _pipe.CancelOnlineBackup(request);

        public PauseOnlineBackupResponse PauseOnlineBackup(PauseOnlineBackupRequest request)
            => _pipe.PauseOnlineBackup(request);

        public ResumeOnlineBackupResponse ResumeOnlineBackup(ResumeOnlineBackupRequest request)
            => _pipe.ResumeOnlineBackup(request);

        public ScanNtfsVolumeJobSessionContract ScanNtfsVolume(ScanNtfsVolumeJobRequest request)
            => _pipe.ScanNtfsVolume(request);

        public ScheduleResponse ScheduleOnlineBackup(ScheduleOnlineBackupRequest request)
            => _pipe.ScheduleOnlineBackup(request);

        public ScheduleResponse ScheduleExchangeBackup(ScheduleExchangeBackupRequest request)
            => _pipe.ScheduleExchangeBackup(request);

        public ScheduleResponse ScheduleMSSqlBackup(ScheduleMSSqlBackupRequest request)
            => _pipe.ScheduleMSSqlBackup(request);

        public ScheduleResponse ScheduleImageStreamBackup(ScheduleImageStreamBackupRequest request)
            => _pipe.ScheduleImageStreamBackup(request);

        public ScheduleResponse ScheduleBackupPolicy(ScheduleBackupPolicyRequest request)
            => _pipe.ScheduleBackupPolicy(request);

        public ScheduleResponse ScheduleBaremetalBackup(ScheduleBaremetalBackupRequest request)
            => _pipe.ScheduleBaremetalBackup(request);

        public void UnscheduleOnlineBackup(UnscheduleOnlineBackupRequest request)
            => _pipe.UnscheduleOnlineBackup(request);

        public void UnscheduleImageStreamBackup(UnscheduleImageStreamBackupRequest request)
            => _pipe.UnscheduleImageStreamBackup(request);

        public void UnscheduleBackupPolicy(UnscheduleBackupPolicyRequest request)
            => _pipe.UnscheduleBackupPolicy(request);

        public void UnscheduleExchangeBackup(UnscheduleExchangeBackupRequest request)
            => _pipe.UnscheduleExchangeBackup(request);

        public void UnscheduleMSSqlBackup(UnscheduleMSSqlBackupRequest request)
            => _pipe.UnscheduleMSSqlBackup(request);

        public void UnscheduleBaremetalBackup(UnscheduleBaremetalBackupRequest request)
            => _pipe.UnscheduleBaremetalBackup(request);

        public void RunLiveProtect(RunLiveProtectRequest request)
            => _pipe.RunLiveProtect(request);

        public void StopLiveProtect(StopLiveProtectRequest request)
            => _pipe.StopLiveProtect(request);

        public void ScheduleUpdateNotifier(ScheduleUpdateNotifierRequest request)
            => _pipe.ScheduleUpdateNotifier(request);

        public ScheduleLoadResponse LoadOnlineBackupSchedule(ScheduleLoadRequest request)
            => _pipe.LoadOnlineBackupSchedule(request);

        public ScheduleLoadResponse LoadImageStreamBackupSchedule(ScheduleImageStreamBackupLoadRequest request)
            => _pipe.LoadImageStreamBackupSchedule(request);

        public ScheduleLoadResponse LoadBackupPolicySchedule(ScheduleBackupPolicyLoadRequest request)
            => _pipe.LoadBackupPolicySchedule(request);

        public SchedulesLoadResponse LoadAllSchedules(SchedulesLoadRequest request)
            => _pipe.LoadAllSchedules(request);

        public ScheduleFullAndIncrementalLoadResponse LoadExchangeBackupSchedule(ScheduleLoadRequest request)
            => _pipe.LoadExchangeBackupSchedule(request);

        public ScheduleFullAndIncrementalLoadResponse LoadMSSqlBackupSchedule(ScheduleLoadRequest request)
            => _pipe.LoadMSSqlBackupSchedule(request);

        public ScheduleFullAndIncrementalLoadResponse LoadBaremetalBackupSchedule(ScheduleLoadRequest request)
            => _pipe.LoadBaremetalBackupSchedule(request);

        public BooleanResponse IsMSExchangePresent(IsMSExchangePresentRequest request)
            => _pipe.IsMSExchangePresent(request);

        public BooleanResponse IsMSSqlPresent(IsMSSqlPresentRequest request)
            => _pipe.IsMSSqlPresent(request);

        public void SetInternetSettings(SetInternetSettingsRequest request)
            => _pipe.SetInternetSettings(request);

        public void SetSdkSettings(SetSdkSettingsRequest request)
            => _pipe.SetSdkSettings(request);

        public GetApplicationSettingsResponse GetApplicationSettings(GetApplicationSettingsRequest request)
            => _pipe.GetApplicationSettings(request);

        public GetNextRunTimeResponse GetNextRunTime(GetNextRunTimeRequest request)
            => _pipe.GetNextRunTime(request);

        public void UpdateServerAuthToken(UpdateServerAuthTokenRequest request)
            => _pipe.UpdateServerAuthToken(request);

        public RemoveOnlineBackupSettingsResponse RemoveOnlineBackupSettings(RemoveOnlineBackupSettingsRequest request)
            => _pipe.RemoveOnlineBackupSettings(request);

        public RefreshRecoveryInfoJobSessionContract RunRefreshRecoveryInfoJob(RunRefreshRecoveryInfoJobRequest request)
            => _pipe.RunRefreshRecoveryInfoJob(request);

        public CancelJobResponse CancelJob(CancelJobRequest request)
            => _pipe.CancelJob(request);

        public UnsubscribeCallbackResponse UnsubscribeCallback(UnsubscribeCallbackRequest request)
        {
            // The cached entry is removed only after the service call returns. If that call
            // throws, the cache keeps the entry and SubscribeCallback will keep returning it.
            var response = _pipe.UnsubscribeCallback(request);
            _callbackRequests.TryRemove(request.Identity, out _);
            return response;
        }

        public RecoveryJobSessionContract RunRecoveryJob(RunRecoveryJobRequest request)
            => _pipe.RunRecoveryJob(request);

        public GetAccountInfoResponse GetAccountInfo(GetAccountInfoRequest request)
            => _pipe.GetAccountInfo(request);

        public void Connect()
        {
            // Holding the lock for the whole attempt means Disconnect, Dispose and the timer tick
            // wait while the retries below are sleeping.
            lock (_syncTimer)
            {
                // An open pipe means an earlier Connect succeeded; a faulted or closed pipe is
                // replaced by a new channel below.
                if (IsConnected) return;

                Trace("Connecting...");

                var pipeFactory = new DuplexChannelFactory<INorvolorSdk>(
                    _nestedCallback,
                    CreateBinding(_pipeUrl),
                    new EndpointAddress(_pipeUrl));

                INorvolorSdk pipe;

                // i counts failed attempts, and the check runs before the increment. Failures with
                // i at 0 through 3 sleep and retry; the fifth failure (i = 4, 4 > 3) rethrows.
                // That gives at most five attempts and about 12 seconds of sleeping. Only
                // EndpointNotFoundException is retried; any other exception leaves Connect at
                // once.
                for (var i = 0;;)
                    try
                    {
                        pipe = pipeFactory.CreateChannel();
                        var oChannel = (ICommunicationObject) pipe;
                        // The handler is attached before Open, so a fault at any point after this
                        // line reaches PipeFaulted and can start reconnection.
                        oChannel.Faulted += PipeFaulted;

                        Trace("Opening pipe channel...");
                        oChannel.Open();
                        break;
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        Trace(ex);
                        if (i++ > 3) throw;


                        // The event log entry is written only when the named source is already
                        // registered, because writing to an unregistered source would try to
                        // create it.
                        if (EventLog.SourceExists("ValleLin"))
                            EventLog.WriteEntry("ValleLin", "waiting for sagentservice", EventLogEntryType.Information,
                                1000);

                        Thread.Sleep(3000);
                    }

                Trace("Ok");
                // Assigned only after Open succeeded, so IsConnected and the forwarding methods
                // never see a channel that is still opening.
                _pipe = pipe;
                // A successful connect ends the reconnect loop. When Connect runs from the timer
                // tick, this disposes the timer whose callback is executing, which simply prevents
                // any further firing.
                StopCheckTimer();
                // Handlers run while _syncTimer is held. A handler on this thread may call
                // Disconnect (the lock is reentrant), but other threads that need the lock wait
                // until it returns.
                OnConnectionEstablished();

                Trace("Connected!");
            }
        }

        public void Disconnect()
        {
            lock (_syncTimer)
            {
                try
                {
                    Trace("Disconnecting...");
                    var pipe = _pipe;
                    if (pipe != null)
                    {
                        var channel = ((IClientChannel) pipe);
                        // Detaching before closing keeps this deliberate shutdown from being
                        // reported as a lost connection and from restarting the reconnect timer.
                        channel.Faulted -= PipeFaulted;
                        StopCheckTimer();
                        // Close is called only on channels that are created, opening or open.
                        // Faulted, closing and closed channels are left as they are, since WCF's
                        // Close on a faulted channel throws.
                        switch (channel.State)
                        {
                            case CommunicationState.Created:
                            case CommunicationState.Opening:
                            case CommunicationState.Opened:
                                Trace($"Channel state is '{channel.State}'. Closing pipe channel...");
                                channel.Close();
                                Trace("Ok");
                                break;
                            default:
                                Trace($"Channel state is '{channel.State}'. Don't need to close channel.");
                                break;
                        }


                        Trace("Disconnected!");
                        _pipe = null;
                    }
                    else
                    {
                        Trace("Already disconnected!");
                    }
                }
                catch (Exception e)
                {
                    // Failures here are traced and swallowed, so Disconnect never throws. Dispose
                    // relies on that.
                    Trace("An exception occurred during disconnect. " + e.Message);
                }
            }
        }

        /// <summary>
        /// Each listener factory returns a new listener object built around this client, and every
        /// call creates a separate instance.
        /// </summary>
        public JobSessionStartedListener<T> ListenJobStarted<T>(Action<T> handler, bool waitForFilter)
            where T : JobSessionContract
            => new JobSessionStartedListener<T>(this, handler, waitForFilter);

        public JobSessionProgressListener<T> ListenJobProgress<T>(Action<T> handler, bool waitForFilter)
            where T : JobSessionContract
            => new JobSessionProgressListener<T>(this, handler, waitForFilter);

        public JobSessionEventsListener<T> ListenJobEvents<T>(Action<T> handler, bool waitForFilter)
            where T : JobEventsContract
            => new JobSessionEventsListener<T>(this, handler, waitForFilter);

        public JobSessionCompletedListener<T> ListenJobCompleted<T>(Action<T> handler, bool waitForFilter)
            where T : JobSessionContract
            => new JobSessionCompletedListener<T>(this, handler, waitForFilter);

        public OnlineBackupAggregatedListener ListenOnlineBackupJob(
            Action<OnlineBackupJobSessionContract> startedHandler = null,
            Action<OnlineBackupJobSessionContract> progressHandler = null,
            Action<JobEventsContract> eventsHandler = null,
            Action<OnlineBackupJobSessionContract> completedHandler = null)
            => new OnlineBackupAggregatedListener(
                this,
                startedHandler,
                progressHandler,
                eventsHandler,
                completedHandler
            );


        public RefreshRecoveryAggregatedListener ListenRefreshRecoveryInfoJob(
            Action<RefreshRecoveryInfoJobSessionContract> startedHandler = null,
            Action<RefreshRecoveryInfoJobSessionContract> progressHandler = null,
            Action<JobEventsContract> eventsHandler = null,
            Action<RefreshRecoveryInfoJobSessionContract> completedHandler = null)
            => new RefreshRecoveryAggregatedListener(
                this,
                startedHandler,
                progressHandler,
                eventsHandler,
                completedHandler
            );


        public RecoveryAggregatedListener ListenRecoveryJob(
            Action<RecoveryJobSessionContract> startedHandler = null,
            Action<RecoveryJobSessionContract> progressHandler = null,
            Action<JobEventsContract> eventsHandler = null,
            Action<RecoveryJobSessionContract> completedHandler = null)
            => new RecoveryAggregatedListener(
                this,
                startedHandler,
                progressHandler,
                eventsHandler,
                completedHandler
            );

        /// <summary>
        /// Unlike the specific aggregated listeners above, both Listen overloads pass true as the
        /// last constructor argument.
        /// </summary>
        public JobSessionAggregatedListener Listen(
            Action<JobSessionContract> startedHandler = null,
            Action<JobSessionContract> progressHandler = null,
            Action<JobEventsContract> eventsHandler = null,
            Action<JobSessionContract> completedHandler = null)
            => new JobSessionAggregatedListener(
                this,
                startedHandler,
                progressHandler,
                eventsHandler,
                completedHandler,
                true
            );

        public JobSessionAggregatedListenerBase<TSessionContract> Listen<TSessionContract>(
            Action<TSessionContract> startedHandler = null,
            Action<TSessionContract> progressHandler = null,
            Action<JobEventsContract> eventsHandler = null,
            Action<TSessionContract> completedHandler = null)
            where TSessionContract : JobSessionContract
            => new JobSessionAggregatedListenerBase<TSessionContract>(
                this,
                startedHandler,
                progressHandler,
                eventsHandler,
                completedHandler,
                true
            );


        public SubscribeCallbackResponse SubscribeCallback(SubscribeCallbackRequest request)
        {
            // A cached identity returns the earlier response without contacting the service.
            if (_callbackRequests.TryGetValue(request.Identity, out var res)) return res;

            var pipe = _pipe;
            // When no channel exists, nothing is sent, and res keeps the null left by the failed
            // lookup. That null is what gets cached and returned for this identity.
            if (pipe != null)
            {
                Trace("Subscribing callback...");
                res = pipe.SubscribeCallback(request);
                Trace("Ok");
            }

            // TryAdd keeps whichever response was stored first if two calls for the same identity
            // race past the lookup.
            _callbackRequests.TryAdd(request.Identity, res);
            return res;
        }

        private void OnConnectionEstablished()
        {
            PipeConnectionEstablished?.Invoke(this, EventArgs.Empty);
        }

        private void OnConnectionLost()
        {
            PipeConnectionLost?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Exceptions from subscribers are logged and swallowed, so they do not propagate back into
        /// the WCF callback dispatch. As with any multicast delegate, handlers after a throwing one
        /// do not run. The other job notification wrappers below follow the same pattern.
        /// </summary>
        private void OnJobStarted(JobSessionContract job)
        {
            try
            {
                JobStarted?.Invoke(job);
            }
            catch (Exception ex)
            {
                SDKLogManager.Log.Error(ex,
                    "While processing JobStarted callback: {0}", ex.Message);
            }
        }

        private void OnJobProgress(JobSessionContract job)
        {
            try
            {
                JobProgress?.Invoke(job);
            }
            catch (Exception ex)
            {
                SDKLogManager.Log.Error(ex,
                    "While processing JobProgress callback: {0}", ex.Message);
            }
        }

        private void OnJobCompleted(JobSessionContract session)
        {
            try
            {
                JobCompleted?.Invoke(session);
            }
            catch (Exception ex)
            {
                SDKLogManager.Log.Error(ex,
                    "While processing JobCompleted callback: {0}", ex.Message);
            }
        }

        private void OnJobEvents(JobEventsContract session)
        {
            try
            {
                JobEvents?.Invoke(session);
            }
            catch (Exception ex)
            {
                SDKLogManager.Log.Error(ex,
                    "While processing JobEvents callback: {0}", ex.Message);
            }
        }

        private void OnServerAuthTokenExpired(ServerAuthTokenExpiredContract contract)
        {
            try
            {
                ServerAuthTokenExpired?.Invoke(contract);
            }
            catch (Exception ex)
            {
                SDKLogManager.Log.Error(ex,
                    "While processing ServerAuthTokenExpired callback: {0}", ex.Message);
            }
        }

        private bool OnIsBackupAllowed(string userName)
        {
            try
            {
                // No subscriber means backup is allowed (true), while a throwing subscriber means
                // it is refused (false). With several subscribers, the last handler's return value
                // is the one used.
                return IsBackupAllowed?.Invoke(userName) ?? true;
            }
            catch (Exception ex)
            {
                SDKLogManager.Log.Error(ex,
                    $"While processing {nameof(OnIsBackupAllowed)} callback: {false}", ex.Message);
                return false;
            }
        }

        private IsFileInfectedResponse OnIsFileInfected(string filePath)
        {
            try
            {
                // Returns null both when nobody subscribed and when the subscriber throws.
                return IsFileInfected?.Invoke(filePath);
            }
            catch (Exception ex)
            {
                SDKLogManager.Log.Error(ex,
                    $"While processing {nameof(OnIsBackupAllowed)} callback: {false}", ex.Message);
                return null;
            }
        }

        private bool OnIsScanForInfectionEnabled()
        {
            try
            {
                // Defaults to false when there is no subscriber or when it throws, so scanning
                // stays off unless a handler explicitly enables it.
                return IsScanForInfectionEnabled?.Invoke() ?? false;
            }
            catch (Exception ex)
            {
                SDKLogManager.Log.Error(ex,
                    $"While processing {nameof(OnIsBackupAllowed)} callback: {false}", ex.Message);
                return false;
            }
        }

        private void StartCheckTimer()
        {
            lock (_syncTimer)
            {
                // Only one timer exists at a time, so a fault while a reconnect loop is already
                // running does not start a second loop.
                if (_timer == null)
                {
                    Trace("Start connection timer");
                    // The timer has a due time of 0 and an infinite period, so it fires exactly
                    // once. Further attempts are scheduled by OnCheckConnectionTick through
                    // Change, so ticks can never overlap.
                    _timer = new Timer(OnCheckConnectionTick, null, 0, Timeout.Infinite);
                }
            }
        }

        private void StopCheckTimer()
        {
            lock (_syncTimer)
            {
                if (_timer != null)
                {
                    Trace("Stop connection timer...");
                    _timer?.Dispose();
                    _timer = null;
                    Trace("Ok");
                }
            }
        }

        private void OnCheckConnectionTick(object state)
        {
            // If Connect succeeds, it has already stopped and cleared the timer, so nothing needs
            // rescheduling here.
            if (!IsConnected)
                try
                {
                    Connect();
                }
                catch (Exception e)
                {
                    Trace(e);

                    lock (_syncTimer)
                    {
                        // The timer may already be gone because Dispose ran or another thread
                        // connected, in which case no retry is scheduled.
                        if (_timer != null)
                        {
                            const int time = 3000;
                            Trace($"Will retry in {time}ms...");
                            // Rearms as another one-shot after 3000 ms, with a period of -1
                            // meaning no repeat.
                            _timer.Change(time, -1);
                        }
                    }
                }
        }

        private void PipeFaulted(object sender, EventArgs e)
        {
            Trace("Pipe Faulted");
            var oChannel = sender as IClientChannel;
            // Unsubscribing makes each channel report its fault only once, even if Faulted is
            // raised again.
            if (oChannel != null) oChannel.Faulted -= PipeFaulted;
            OnConnectionLost();
            // _pipe is left pointing at the faulted channel; the tick's Connect replaces it
            // because the channel is no longer open.
            if (_reconnectInCaseConnectionLost)
                StartCheckTimer();
        }

        private void Trace<T>(T message)
        {
            var tracer = Tracer;
            if (tracer == null) return;
            // Writes a round-trip ISO 8601 timestamp and the managed thread id before the message.
            // The SDK log entry is written only when a Tracer is set.
            tracer.WriteLine($"{DateTime.Now:O} [{Thread.CurrentThread.ManagedThreadId}] {message}");
            SDKLogManager.Log.Info("TRACE: {0}", message);
        }

        private static Binding CreateBinding(string url)
        {
            // Reader quotas are raised far above the defaults, so large contracts such as long
            // session or recovery item lists deserialize without hitting quota errors.
            var encoding = new BinaryMessageEncodingBindingElement
            {
                ReaderQuotas =
                {
                    MaxDepth = 999999999,
                    MaxStringContentLength = 999999999,
                    MaxArrayLength = 999999999,
                    MaxBytesPerRead = 999999999,
                    MaxNameTableCharCount = 999999999
                }
            };

            // Buffered mode with buffer and message size at int.MaxValue lets a whole message up
            // to about 2 GB be read into memory.
            var transport = new NamedPipeTransportBindingElement
            {
                ChannelInitializationTimeout = TimeSpan.FromSeconds(60),
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                MaxBufferPoolSize = int.MaxValue,
                TransferMode = TransferMode.Buffered
            };

            // A net.tcp address (the UploadAgentUrl setting, 054 Urls) gets the same settings over
            // TCP: Mono has no duplex named pipes.
            ConnectionOrientedTransportBindingElement transportElement = transport;
            // The check is case-insensitive and requires the "net.tcp:" prefix. Any other scheme,
            // including the default net.pipe URL, keeps the named pipe element.
            if (url.StartsWith(Uri.UriSchemeNetTcp + ":", StringComparison.OrdinalIgnoreCase))
            {
                transportElement = new TcpTransportBindingElement
                {
                    ChannelInitializationTimeout = transport.ChannelInitializationTimeout,
                    MaxReceivedMessageSize = transport.MaxReceivedMessageSize,
                    MaxBufferSize = transport.MaxBufferSize,
                    MaxBufferPoolSize = transport.MaxBufferPoolSize,
                    TransferMode = transport.TransferMode
                };
            }

            // An unlimited ReceiveTimeout keeps the idle duplex channel from timing out while it
            // waits for service callbacks. Sends, opens and closes each get 60 seconds.
            return new CustomBinding(encoding, transportElement)
            {
                ReceiveTimeout = TimeSpan.MaxValue,
                SendTimeout = TimeSpan.FromSeconds(60),
                OpenTimeout = TimeSpan.FromSeconds(60),
                CloseTimeout = TimeSpan.FromSeconds(60)
            };
        }

        /// <summary>
        /// Uses the default pipe URL with reconnection on. If SignIn or the action throws, SignOut
        /// is skipped, but the using block still disposes the client and disconnects.
        /// </summary>
        public static void Execute(string login, string password, string serverAuthToken,
            Action<NorvolorClient, IdentityContract> action)
        {
            using (var client = new NorvolorClient())
            {
                client.Connect();
                var identityResponse = client.SignIn(new SignInRequest
                {
                    Credentials = new CredentialsContract
                    {
                        Login = login,
                        Password = password,
                        ServerAuthToken = serverAuthToken
                    }
                });
                // The identity from SignIn is passed to the action and then reused to sign out the
                // same session.
                action(client, identityResponse.Identity);
                client.SignOut(new SignOutRequest {Identity = identityResponse.Identity});
            }
        }

        public static TResult Execute<TResult>(string login, string password, string serverAuthToken,
            Func<NorvolorClient, IdentityContract, TResult> action)
        {
            using (var client = new NorvolorClient())
            {
                client.Connect();
                var identityResponse = client.SignIn(new SignInRequest
                {
                    Credentials = new CredentialsContract
                    {
                        Login = login,
                        Password = password,
                        ServerAuthToken = serverAuthToken
                    }
                });
                // The result is captured before SignOut, so it is returned only after sign-out has
                // completed.
                var result = action(client, identityResponse.Identity);
                client.SignOut(new SignOutRequest {Identity = identityResponse.Identity});
                return result;
            }
        }

        public void Dispose()
        {
            // Timer and Tracer are released before Disconnect, so Disconnect's trace messages are
            // dropped and no reconnect tick can fire during shutdown.
            lock (_syncTimer)
            {
                _timer?.Dispose();
                Tracer?.Dispose();
                _timer = null;
                Tracer = null;
                Disconnect();
            }
        }


        /// <summary>
        /// The callback contract instance given to the channel factory. Every service callback is
        /// forwarded to the owning client's private On methods, where subscriber exceptions are
        /// contained.
        /// </summary>
        private class NestedCallback : INorvolorSdkCallback
        {
            private readonly NorvolorClient _client;

            public NestedCallback(NorvolorClient client)
            {
                _client = client;
            }

            public void JobStarted(JobSessionContract session)
            {
                _client.OnJobStarted(session);
            }

            public void JobProgress(JobSessionContract session)
            {
                _client.OnJobProgress(session);
            }

            public void JobCompleted(JobSessionContract session)
            {
                _client.OnJobCompleted(session);
            }

            public void JobEvents(JobEventsContract jobEvents)
            {
                _client.OnJobEvents(jobEvents);
            }

            public void ServerAuthTokenExpired(ServerAuthTokenExpiredContract serverAuthTokenExpiredContract)
            {
                _client.OnServerAuthTokenExpired(serverAuthTokenExpiredContract);
            }

            /// <summary>
            /// Answers the service's keep-alive call; receiving the call is all that is needed, so
            /// there is nothing to do.
            /// </summary>
            public void KeepAlive()
            {
            }

            public bool IsBackupAllowed(string userName)
            {
                return _client.OnIsBackupAllowed(userName);
            }

            public IsFileInfectedResponse IsFileInfected(string filePath)
            {
                return _client.OnIsFileInfected(filePath);
            }

            public bool IsScanForInfectionEnabled()
            {
                return _client.OnIsScanForInfectionEnabled();
            }
        }
    }
}
