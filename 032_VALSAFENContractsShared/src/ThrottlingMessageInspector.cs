/*
 * Raises a static event with each outgoing request before the client sends it. ThrottlingBehavior
 * attaches this inspector, so every WebService<T> channel notifies all subscribers.
 */
using System;
using System.ServiceModel.Dispatcher;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace VALSAFEN.Contracts.Shared
{
    public class ThrottlingMessageInspector : IClientMessageInspector
    {
        static public event EventHandler<BeforeRequestSentEventArgrs> OnBeforeRequestSent;

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            //do nothing
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // The sender is null because the event is static. The returned request becomes the
            // correlation state, which AfterReceiveReply ignores.
            if (OnBeforeRequestSent != null)
                OnBeforeRequestSent(null, new BeforeRequestSentEventArgrs(){ Request = request });
            return request;
        }
    }
}
