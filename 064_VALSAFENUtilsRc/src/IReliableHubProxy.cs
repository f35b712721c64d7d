/*
 * Declares what a disposable hub proxy offers callers: control and state of the connection
 * lifecycle, identification, logging, and notifications that carry the proxy itself when the
 * connection opens or closes. The ExecMethodSync overloads turn a callback-style asynchronous
 * method, taking zero or one argument, into a call that returns its result directly, or returns
 * nothing for the untyped-task form.
 */
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Hubs;
using Microsoft.AspNet.SignalR.Client.Transports;
using System;
using System.Threading.Tasks;

namespace VALSAFEN.Utils.Rc
{
    public interface IReliableHubProxy : IDisposable
    {
        HubConnectionState State { get; }

        T ExecMethodSync<T, W>(W clientTime, Func<W, Action<Task<T>>, Task> asyncMethod);

        T ExecMethodSync<T>(Func<Action<Task<T>>, Task> asyncMethod);

        void ExecMethodSync<W>(W clientTime, Func<W, Action<Task>, Task> asyncMethod);
        string GetConnectionID();
        string InternalName { get; set; }
        void OpenHubConnection();
        ReliableHubProxyParams ProxyParams { get; }

        void WriteLine(HubLogLevel logLevel, string format, params object[] parameters);

        void WriteLine(string format, params object[] parameters);
        void Disconnect();
        event Action<IReliableHubProxy> OnHubConnectionClosed;
        event Action<IReliableHubProxy> OnHubConnectionOpened;
    }
}
