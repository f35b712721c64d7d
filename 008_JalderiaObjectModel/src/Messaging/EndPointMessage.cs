/*
 * A message carrying an Endpoint, held in the Endpoin property. A newer message replaces it only
 * when the runtime type, component, endpoint Host and EndpointType all match.
 */
using System;
using Jalderia.Common;
using Jalderia.ObjectModel.Directory;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class EndPointMessage : Message
    {
        public EndPointMessage(JalderiaComponentFlag component, MessageOrigin origin, Endpoint endpoint)
            : base(component, origin)
        {
            Endpoin = endpoint;
        }

        protected EndPointMessage(EndPointMessage message)
            : base(message)
        {
            Endpoin = message.Endpoin;
        }

        public Endpoint Endpoin { get; set; }

        public override bool ReplaceableBy(Message message)
        {
            // No other Endpoint member is compared. Two endpoints with the same Host and
            // EndpointType but other differences still replace each other.
            return base.ReplaceableBy(message) && Endpoin.Host == ((EndPointMessage) message).Endpoin.Host && Endpoin.EndpointType == ((EndPointMessage) message).Endpoin.EndpointType;
        }

        public override object Clone()
        {
            return new EndPointMessage(this);
        }
    }
}
