/*
 * A contract for attaching handlers to a SignalR HubConnection's events and detaching them again.
 */
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Hubs;
using Microsoft.AspNet.SignalR.Client.Transports;


namespace VALSAFEN.Utils.Rc
{
    public interface IHubConnectionEventsHandler
    {
        void UnSubscribeConnectionEvents(HubConnection _connection);
        void SubscribeConnectionEvents(HubConnection connection);
    }
}
