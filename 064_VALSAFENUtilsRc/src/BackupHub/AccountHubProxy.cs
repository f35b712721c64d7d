/*
 * Typed client for the BackupClientsHub. It fixes the hub name and login path for
 * ReliableHubProxy, and maps each call and subscription to a member of BackupClientsHubMethods or
 * BackupClientsHubEvents. Each call has an Async form, which invokes the hub and runs the given
 * callback as a continuation. Its Sync form hands that Async method to ExecMethodSync, which opens
 * the connection, retries and returns the value the callback stored.
 */
using System;
using System.Threading.Tasks;
using VALSAFEN.Contracts.RemoteControl;
using VALSAFEN.Utils.Rc;

namespace VALSAFEN.Utils.Rc.BackupHub
{
    public class AccountHubProxy : VALSAFEN.Utils.Rc.ReliableHubProxy<BackupClientsHubMethods, BackupClientsHubEvents>, IAccountHubProxy
    {
        static readonly string HUB_NAME = "BackupClientsHub";
        static readonly string LOGIN_PATH = "/Login/AccountChannelLogin" ;
        
        public AccountHubProxy(string hubUrl, IHubLog log, IHubCookiesProvider cookiesProvider)
            : base(hubUrl, log, LOGIN_PATH, HUB_NAME, cookiesProvider)
        {
        }

        /// <summary>
        /// Blocks until the hub answers or the retries set in ProxyParams run out; with
        /// ReExecuteAttemptsCount 0 it returns the type's default without calling the hub.
        /// </summary>
        public HubMethodResult NotifyScriptExecutedSync(ScriptExecutedNotification notification)
        {
            return ExecMethodSync<HubMethodResult, ScriptExecutedNotification>
                (notification,
                NotifyScriptExecutedAsync);
        }

        /// <summary>
        /// The returned task is the continuation, so waiting on it also waits for onCompleted and
        /// surfaces any exception it throws.
        /// </summary>
        public Task NotifyScriptExecutedAsync(ScriptExecutedNotification notification, Action<Task<HubMethodResult>> onCompleted)
        {
            return Invoke<HubMethodResult>(BackupClientsHubMethods.NotifyScriptExecuted, notification).ContinueWith(onCompleted);
        }

        public HubMethodResult NotifyScriptRecievedSync(ScriptRecievedNotification notification)
        {
            return ExecMethodSync<HubMethodResult, ScriptRecievedNotification>
                (notification,
                NotifyScriptRecievedAsync);
        }

        public Task NotifyScriptRecievedAsync(ScriptRecievedNotification notification, Action<Task<HubMethodResult>> onCompleted)
        {
            return this.Invoke<HubMethodResult>(BackupClientsHubMethods.NotifyScriptRecieved, notification).ContinueWith(onCompleted);
        }

        public Task PingServerAsync(DateTime clientTime, Action<Task<TimeSpan>> onCompleted)
        {
            return Invoke<TimeSpan>(BackupClientsHubMethods.PingServer, clientTime)
                .ContinueWith(onCompleted)
                ;
        }

        public TimeSpan PingServerSync(DateTime clientTime)
        {
            return ExecMethodSync<TimeSpan, DateTime>
                (clientTime,
                PingServerAsync);
        }

        /// <summary>
        /// Registration goes to the current hub proxy, which exists only after the connection is
        /// opened, and Disconnect, including the one done for relogin, drops it.
        /// </summary>
        public void SubscribeOnPingClient(Action<PingInfo> onEvent)
        {
            On<PingInfo>(BackupClientsHubEvents.PingClient, onEvent);
        }

        public void SubscribeOnDisconnect(Action onEvent)
        {
            On(BackupClientsHubEvents.Disconnect, onEvent);
        }

        public void SubscribeOnExecuteScript(Action<ExecuteScriptData> onEvent)
        {
            On<ExecuteScriptData>(BackupClientsHubEvents.ExecuteScript, onEvent);
        }
    }
}
