/*
 * Message that records when a replica was requested. Clone copies that time, and two messages are
 * replaceable only when the base rules pass and their request times are equal.
 */
using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class ReplicaMessage : Message
    {
        public ReplicaMessage(JalderiaComponentFlag component, MessageOrigin origin, DateTime requestTime)
            : base(component, origin)
        {
            RequestTime = requestTime;
        }

        protected ReplicaMessage(ReplicaMessage message)
            : base(message)
        {
            RequestTime = message.RequestTime;
        }

        public DateTime RequestTime { get; private set; }

        public override bool ReplaceableBy(Message message)
        {
            // DateTime equality compares ticks only and ignores Kind, so times that differ only in
            // Kind are treated as the same.
            return base.ReplaceableBy(message) && RequestTime == ((ReplicaMessage)message).RequestTime;
        }

        public override object Clone()
        {
            return new ReplicaMessage(this);
        }
    }
}
