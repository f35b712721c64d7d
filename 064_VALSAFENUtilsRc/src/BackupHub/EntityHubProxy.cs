/*
 * Wraps a connection to BackupClientsHub that logs in through the entity channel path. It offers a
 * server ping in both callback and synchronous forms, and a subscription to the server's
 * Disconnect event. The synchronous ping passes the callback form to ExecMethodSync to get the
 * TimeSpan.
 */
using System;
using System.Threading.Tasks;

using VALSAFEN.Contracts.RemoteControl;

namespace VALSAFEN.Utils.Rc.BackupHub
{
    public class EntityHubProxy: ReliableHubProxy<BackupClientsHubMethods, BackupClientsHubEvents>, IEntityHubProxy
    {
        static readonly string HUB_NAME = "BackupClientsHub";
        static readonly string LOGIN_PATH = "/Login/EntityChannelLogin";

        public EntityHubProxy(string hubUrl, IHubLog log, IHubCookiesProvider cookiesProvider)
            : base(hubUrl, log, LOGIN_PATH, HUB_NAME, cookiesProvider)
        { }


        public Task PingServerAsync(DateTime clientTime, Action<Task<TimeSpan>> onCompleted)
        {
            // ContinueWith runs onCompleted whether Invoke succeeds or faults, so the callback
            // must check the task's state before reading its result.
            return this.Invoke<TimeSpan>(BackupClientsHubMethods.PingServer, clientTime).ContinueWith(onCompleted);
        }
        public TimeSpan PingServerSync(DateTime clientTime)
        {
            return this.ExecMethodSync<TimeSpan, DateTime>(clientTime, PingServerAsync);
        }



        public void SubscribeOnDisconnect(Action onEvent)
        {
            base.On(BackupClientsHubEvents.Disconnect, onEvent);
        }

    }

}
