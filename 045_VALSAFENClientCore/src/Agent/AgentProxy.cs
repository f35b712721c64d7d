/*
 * Forwards each agent operation over a WCF duplex channel to the local agent service, with the
 * injected monitor as the callback object. Every call goes through Channel(), which creates a
 * channel on first use and replaces it whenever it is not open, aborting it first if it has
 * faulted. A fault on a channel starts a timer that calls Connect after 1 ms and then once a
 * second until a call succeeds or the channel is found open, and then disposes the timer. Some
 * operations go through SafeCall, which logs an unreachable endpoint instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Contracts.Shared;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Agent
{
    [DeliveryRequirements(RequireOrderedDelivery = true)]
    public class AgentProxy : Logged<AgentProxy>, IAgent
    {
        /// <summary>
        /// Receives the callbacks of every channel created here; the constructor rejects null.
        /// </summary>
        private readonly IAgentMonitor _monitor;
        /// <summary>
        /// Guards every read and replacement of _timer, because fault events, timer ticks and
        /// Connect or Disconnect can run on different threads.
        /// </summary>
        private readonly object _syncTimer = new object();
        /// <summary>
        /// Null until first use; Channel() replaces it whenever its state is not Opened.
        /// </summary>
        private IAgent _channel;
        /// <summary>
        /// Non-null only while a reconnect after a fault is pending.
        /// </summary>
        private Timer _timer;

        public AgentProxy(IAgentMonitor monitor)
        {
            Guard.AgainstNull(monitor, "monitor");
            _monitor = monitor;
        }

        /// <summary>
        /// Returns true when Channel() gives a channel. An unreachable endpoint is logged and gives
        /// false, and any other failure propagates.
        /// </summary>
        public bool IsHostOpened()
        {
            try
            {
                Channel();
                return true;
            }
            catch (EndpointNotFoundException exc)
            {
                Log.Error(exc, Resources.AgentProxy_ServiceNotReachable, exc.Message);
                return false;
            }
        }

        public bool IsConnected
        {
            get
            {
                // Copied to a local so that a concurrent replacement cannot swap the instance
                // between the null check and the state read.
                var c = _channel;
                return c != null && ((IClientChannel)c).State == CommunicationState.Opened;
            }
        }

        /// <summary>
        /// The timer is stopped only after the agent's Connect has returned; if Connect throws, a
        /// pending timer keeps retrying.
        /// </summary>
        public void Connect()
        {
            var agent = Channel();
            agent.Connect();
            StopCheckTimer();
        }

        public void Disconnect()
        {
            Channel().Disconnect();
            StopCheckTimer();
        }

        public void CleanupCache(CleanupCacheRequest req)
        {
            Channel().CleanupCache(req);
        }

        public bool IsIdle()
        {
            return Channel().IsIdle();
        }

        public void NewBackupRequest(Request req)
        {
            Channel().NewBackupRequest(req);
        }

        /// <summary>
        /// Wrapped in SafeCall, so an unreachable service is only logged, while CancelBackups lets
        /// the exception reach the caller.
        /// </summary>
        public void CancelBackup()
        {
            SafeCall(() => Channel().CancelBackup());
        }

        public void CancelBackups(string userName)
        {
            Channel().CancelBackups(userName);
        }

        public void ResumeBackup()
        {
            SafeCall(() => Channel().ResumeBackup());
        }

        public void PauseBackup()
        {
            SafeCall(() => Channel().PauseBackup());
        }

        /// <summary>
        /// Returns null when the service is unreachable, because SafeCall then yields default.
        /// </summary>
        public IReadOnlyCollection<Request> GetQueue()
        {
            return SafeCall(() => Channel().GetQueue());
        }

        public void PullRemotePolicies()
        {
            SafeCall(() => Channel().PullRemotePolicies());
        }

        /// <summary>
        /// A faulted channel is aborted and then replaced. A channel in any other non-open state is
        /// replaced without Abort, and an open one is returned as is.
        /// </summary>
        private IAgent Channel()
        {
            if (_channel == null)
                _channel = NewAgentProxy();

            var c = _channel as ICommunicationObject;

            if (c != null && !c.State.Equals(CommunicationState.Opened))
            {
                if (c.State.Equals(CommunicationState.Faulted))
                    c.Abort();
                _channel = NewAgentProxy();
            }

            return _channel;
        }

        private IAgent NewAgentProxy()
        {
            // The monitor is passed as the callback instance, so the service's duplex calls reach
            // it.
            var factory = new DuplexChannelFactory<IAgent>(_monitor, AgentBinding.CreateBinding(),
                new EndpointAddress(Urls.UploadAgentUrl));
            ((ChannelFactory)factory).SetMaxObjectItemsInGraph(int.MaxValue);

            var channel = factory.CreateChannel();
            var proxy = (IClientChannel)channel;

            // Each operation fails with a timeout if the service does not answer within 60
            // seconds.
            proxy.OperationTimeout = TimeSpan.FromSeconds(60);
            // Subscribed before Open, so a fault during or after opening starts the reconnect
            // timer.
            proxy.Faulted += PipeFaulted;
            proxy.Open();

            // Open is blocking; this loop only waits while the channel is still opening.
            while (proxy.State == CommunicationState.Opening)
                Thread.Sleep(10);

            return channel;
        }

        /// <summary>
        /// An unreachable service gives null rather than an empty array.
        /// </summary>
        public FileGroup[] GetFailedFiles()
        {
            try
            {
                return Channel().GetFailedFiles();
            }
            catch (EndpointNotFoundException exc)
            {
                Log.Error("Couldn't reach service ", exc);
                return null;
            }
        }

        private void PipeFaulted(object sender, EventArgs e)
        {
            // The handler is removed from the faulted channel so it cannot run again; each
            // replacement channel gets its own subscription.
            var pipe = sender as IClientChannel;
            if (pipe != null)
                pipe.Faulted -= PipeFaulted;

            StartCheckTimer();
        }

        private void StartCheckTimer()
        {
            lock (_syncTimer)
            {
                // A due time of 1 ms with an infinite period gives a single tick; later ticks come
                // only from the Change call in OnCheckConnectionTick. The null check keeps
                // repeated faults from creating a second timer.
                if (_timer == null)
                    _timer = new Timer(OnCheckConnectionTick, null, 1, Timeout.Infinite);
            }
        }

        private void OnCheckConnectionTick(object state)
        {
            // Another path may already have reconnected, so the timer is only stopped.
            if (IsConnected)
            {
                StopCheckTimer();
                return;
            }

            try
            {
                // On success, Connect disposes the timer itself.
                Connect();
            }
            catch (Exception)
            {
                lock (_syncTimer)
                {
                    // Schedules one more tick 1000 ms later. The null-conditional skips this when
                    // another thread has already stopped the timer.
                    _timer?.Change(1000, Timeout.Infinite);
                }
            }
        }

        private void StopCheckTimer()
        {
            lock (_syncTimer)
            {
                // Calling this when no timer exists returns at once.
                if (_timer == null)
                    return;

                _timer?.Dispose();
                _timer = null;
            }
        }

        public bool ProcessHasWritePermission(ProcessHasWritePermissionRequest request)
        {
            return SafeCall(() => Channel().ProcessHasWritePermission(request));
        }

        public void ReloadThrottlingSettings()
        {
            SafeCall(() => Channel().ReloadThrottlingSettings());
        }

        /// <summary>
        /// Only EndpointNotFoundException is caught; timeouts and other communication errors still
        /// reach the caller.
        /// </summary>
        private void SafeCall(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (EndpointNotFoundException e)
            {
                Log.Error("Couldn't reach service, {0} ", e);
            }
        }

        /// <summary>
        /// Yields default(TResult) when the endpoint is unreachable, so ProcessHasWritePermission
        /// returns false and GetQueue returns null.
        /// </summary>
        private TResult SafeCall<TResult>(Func<TResult> action)
        {
            try
            {
                return action.Invoke();
            }
            catch (EndpointNotFoundException e)
            {
                Log.Error("Couldn't reach service, {0} ", e);
            }

            return default(TResult);
        }

        public AgentStatus GetStatus()
        {
            return Channel().GetStatus();
        }

        public void SoftRestart(Request scheduleRequest)
        {
            Channel().SoftRestart(scheduleRequest);
        }

        public void ReloadSchedulingSettings()
        {
            SafeCall(() => Channel().ReloadSchedulingSettings());
        }

        public void PauseBackupQueue(long autoResumeTimeMs)
        {
            Channel().PauseBackupQueue(autoResumeTimeMs);
        }

        public void ResumeBackupQueue()
        {
            Channel().ResumeBackupQueue();
        }
    }
}
