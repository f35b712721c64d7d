/*
 * A message carrying a NotificationStream. It counts as replaceable only by a message of the same
 * runtime type and component whose stream has the same StreamId. Clone keeps the same stream and
 * creation time.
 */
using System;
using Jalderia.Common;
using Jalderia.ObjectModel.Notifications;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class NotificationStreamMessage : Message
    {
        public NotificationStreamMessage(JalderiaComponentFlag component, MessageOrigin origin, NotificationStream stream)
            : base(component, origin)
        {
            Stream = stream;
        }

        protected NotificationStreamMessage(NotificationStreamMessage message)
            : base(message)
        {
            Stream = message.Stream;
        }

        public NotificationStream Stream { get; set; }

        public override bool ReplaceableBy(Message message)
        {
            // Only StreamId is compared. The cast runs only after the base check has confirmed a
            // NotificationStreamMessage.
            return base.ReplaceableBy(message) && Stream.StreamId == ((NotificationStreamMessage) message).Stream.StreamId;
        }

        public override object Clone()
        {
            return new NotificationStreamMessage(this);
        }
    }
}
