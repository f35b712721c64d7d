/*
 * A message carrying a NotificationCollector. It counts as replaceable only by a message of the
 * same runtime type and component whose collector has the same CollectorId. Clone keeps the same
 * collector and creation time.
 */
using System;
using Jalderia.Common;
using Jalderia.ObjectModel.Notifications;

namespace Jalderia.ObjectModel.Messaging
{
    [Serializable]
    public class NotificationCollectorMessage : Message
    {
        public NotificationCollectorMessage(JalderiaComponentFlag component, MessageOrigin origin, NotificationCollector collector)
            : base(component, origin)
        {
            Collector = collector;
        }

        protected NotificationCollectorMessage(NotificationCollectorMessage message)
            : base(message)
        {
            Collector = message.Collector;
        }

        public NotificationCollector Collector { get; set; }

        public override bool ReplaceableBy(Message message)
        {
            // Only CollectorId is compared, so a message whose collector has the same id but
            // different other values still counts as a replacement.
            return base.ReplaceableBy(message) && Collector.CollectorId == ((NotificationCollectorMessage) message).Collector.CollectorId;
        }

        public override object Clone()
        {
            return new NotificationCollectorMessage(this);
        }
    }
}
