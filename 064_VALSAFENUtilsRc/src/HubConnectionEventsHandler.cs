using System;
using Microsoft.AspNet.SignalR.Client;

namespace VALSAFEN.Utils.Rc
{
    /// <summary>
    /// Writes a hub connection's state changes, reconnects and errors to its proxy's log.
    /// </summary>
    public class HubConnectionEventsHandler : IHubConnectionEventsHandler
    {
        private readonly IReliableHubProxy _proxy;

        public HubConnectionEventsHandler(IReliableHubProxy proxy)
        {
            _proxy = proxy;
        }

        public void SubscribeConnectionEvents(HubConnection connection)
        {
            connection.StateChanged += OnStateChanged;
            connection.Reconnecting += OnReconnecting;
            connection.Reconnected += OnReconnected;
            connection.Closed += OnClosed;
            connection.Error += OnError;
        }

        public void UnSubscribeConnectionEvents(HubConnection _connection)
        {
            _connection.StateChanged -= OnStateChanged;
            _connection.Reconnecting -= OnReconnecting;
            _connection.Reconnected -= OnReconnected;
            _connection.Closed -= OnClosed;
            _connection.Error -= OnError;
        }

        private void OnStateChanged(StateChange change) => _proxy.WriteLine(HubLogLevel.Debug, "Connection state: {0} -> {1}", change.OldState, change.NewState);
        private void OnReconnecting() => _proxy.WriteLine(HubLogLevel.Warn, "Connection lost, reconnecting");
        private void OnReconnected() => _proxy.WriteLine(HubLogLevel.Info, "Connection restored");
        private void OnClosed() => _proxy.WriteLine(HubLogLevel.Info, "Connection closed");
        private void OnError(Exception ex) => _proxy.WriteLine(HubLogLevel.Error, "Connection error: {0}", ex);
    }
}
