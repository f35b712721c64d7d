/*
 * Base class for messages. It stamps the UTC creation time and records the component and origin.
 * Subclasses add a payload, narrow ReplaceableBy with payload keys, and implement Clone through a
 * protected copy constructor that keeps the original time.
 */
using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class Message : ICloneable
    {
        public DateTime CreationTime { get; private set; }
        public JalderiaComponentFlag Component { get; private set; }
        public MessageOrigin Origin { get; private set; }

        public Message(JalderiaComponentFlag component, MessageOrigin origin)
        {
            CreationTime = DateTime.UtcNow;
            Component = component;
            Origin = origin;
        }

        protected Message(Message message)
        {
            CreationTime = message.CreationTime;
            Component = message.Component;
            Origin = message.Origin;
        }

        /// <summary>
        /// Overrides call this first and combine the result with &amp;&amp;, so their casts to the
        /// subclass type only run once the types are known to match.
        /// </summary>
        public virtual bool ReplaceableBy(Message message)
        {
            // The exact runtime types must match, so a base Message never matches a subclass
            // instance, and two different subclasses never match each other.
            return GetType() == message.GetType() && Component == message.Component;
        }

        /// <summary>
        /// Does nothing here. Subclasses may override it to adjust themselves for a given
        /// subscription.
        /// </summary>
        public virtual void PrepareToSend(IMessageSubscription subscription)
        {
        }

        public override string ToString()
        {
            // For example, a ComputerMessage gives
            // "component:<component>;type:ComputerMessage;origin:<origin>;".
            return String.Format("component:{0};type:{1};origin:{2};", Component, GetType().Name, Origin);
        }

        public virtual object Clone()
        {
            return new Message(this);
        }
    }
}
