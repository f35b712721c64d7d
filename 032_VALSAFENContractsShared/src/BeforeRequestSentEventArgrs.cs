/*
 * Carries the outgoing WCF request message to OnBeforeRequestSent subscribers.
 */
using System;
using System.ServiceModel.Channels;

namespace VALSAFEN.Contracts.Shared
{
    public class BeforeRequestSentEventArgrs : EventArgs
    {
        public Message Request
        {
            get;
            set;
        }
    }
}
