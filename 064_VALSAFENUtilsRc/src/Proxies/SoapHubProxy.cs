/*
 * Wraps a connection to BackupClientsHub that logs in through the SOAP channel path. It lets
 * callers ping a client or the server, propagate connection events, run a script and list clients,
 * and subscribe to client and script events that the server pushes. Each hub method has two forms:
 * an asynchronous one that calls Invoke and chains the caller's callback with ContinueWith, and a
 * synchronous one that passes the asynchronous form to ExecMethodSync to get the result. Event
 * subscriptions register handlers through the base class's On method.
 */
using System;
using System.Threading.Tasks;

using VALSAFEN.Contracts.RemoteControl;


namespace VALSAFEN.Utils.Rc.Proxies
{
    public class SoapHubProxy : ReliableHubProxy<BackupClientsHubMethods, BackupClientsHubEvents>, ISoapHubProxy
    {

        static readonly string HUB_NAME = "BackupClientsHub";
        static readonly string LOGIN_PATH = "/Login/SoapChannelLogin";

        public SoapHubProxy(string hubUrl, IHubLog log, IHubCookiesProvider cookiesProvider)
            : base(hubUrl, log, LOGIN_PATH, HUB_NAME, cookiesProvider)
        { }



        public HubMethodResult PingClientSync(PingInfo pingInfo)
        {
            // The async method is passed as a delegate, so ExecMethodSync must supply its own
            // completion callback when it calls it, and then returns the HubMethodResult.
            return this.ExecMethodSync<HubMethodResult, PingInfo>(pingInfo, this.PingClientAsync);
        }
        public Task PingClientAsync(PingInfo pingInfo, Action<Task<HubMethodResult>> onCompleted)
        {
            // ContinueWith runs onCompleted whether Invoke succeeds, faults or is cancelled, so
            // the callback must inspect the task; the returned task completes once the callback
            // has run.
            return this.Invoke<HubMethodResult>(BackupClientsHubMethods.PingClient, pingInfo).ContinueWith(onCompleted);
        }



        public void PropagateConnectionEventsSync()
        {
            this.ExecMethodSync(this.PropagateConnectionEventsAsync);
        }
        public Task PropagateConnectionEventsAsync(Action<Task> onCompleted)
        {
            // Uses the non-generic Invoke because this hub method returns no value, so onCompleted
            // receives a plain Task.
            return base.Invoke(BackupClientsHubMethods.PropagateConnectionEvents).ContinueWith(onCompleted);
        }



        public HubMethodResult ExecuteScriptSync(ExecuteScriptData scriptData)
        {
            return this.ExecMethodSync<HubMethodResult, ExecuteScriptData>(scriptData, this.ExecuteScriptAsync);
        }


        public Task ExecuteScriptAsync(ExecuteScriptData scriptData, Action<Task<HubMethodResult>> onCompleted)
        {
            return this.Invoke<HubMethodResult>(BackupClientsHubMethods.ExecuteScript, scriptData).ContinueWith(onCompleted);
        }



        public HubUserInfo[] GetClientsListSync(int entityId)
        {
            return this.ExecMethodSync<HubUserInfo[], int>(entityId, this.GetClientsListAsync);
        }

        public Task GetClientsListAsync(int entityId, Action<Task<HubUserInfo[]>> onCompleted)
        {
            return this.Invoke<HubUserInfo[]>(BackupClientsHubMethods.GetClientsList, entityId).ContinueWith(onCompleted);
        }






        /// <summary>
        /// Each subscription ties a server event name to a handler whose parameter type matches
        /// that event's payload; ClientConnected, ClientDisconnected and ClientReconnected all
        /// deliver a HubUserInfo.
        /// </summary>
        public void SubscribeOnClientConnected(Action<HubUserInfo> onEvent)
        {
            base.On(BackupClientsHubEvents.ClientConnected, onEvent);
        }

        public void SubscribeOnClientDisconnected(Action<HubUserInfo> onEvent)
        {
            base.On(BackupClientsHubEvents.ClientDisconnected, onEvent);
        }

        public void SubscribeOnClientReconnected(Action<HubUserInfo> onEvent)
        {
            base.On(BackupClientsHubEvents.ClientReconnected, onEvent);
        }




        public void SubscribeOnDisconnect(Action onEvent)
        {
            // Disconnect carries no payload, so the handler takes no arguments.
            base.On(BackupClientsHubEvents.Disconnect, onEvent);
        }




        public void SubscribeOnScriptRecieved(Action<ScriptRecievedNotification> onEvent)
        {
            base.On(BackupClientsHubEvents.ScriptRecieved, onEvent);
        }

        public void SubscribeOnScriptExecuted(Action<ScriptExecutedNotification> onEvent)
        {
            base.On(BackupClientsHubEvents.ScriptExecuted, onEvent);
        }




        /// <summary>
        /// Sends client time to the server and returns the resulting time span
        /// </summary>
        public Task PingServerAsync(DateTime clientTime, Action<Task<TimeSpan>> onCompleted)
        {
            return this.Invoke<TimeSpan>(BackupClientsHubMethods.PingServer, clientTime).ContinueWith(onCompleted);
        }
        public TimeSpan PingServerSync(DateTime clientTime)
        {
            return this.ExecMethodSync<TimeSpan, DateTime>(clientTime, this.PingServerAsync);
        }
    }
}
