/*
 * Carries a notification event type and a typed payload, both set once in the constructor and
 * read-only afterwards.
 */
using System;

namespace Jalderia.Common
{
    public class NotificationEventArgs<T> : EventArgs
    {
        public NotificationEventArgs(NotificationEventType eventType, T data)
        {
            this.EventType = eventType;
            this.Data = data;
        }

        public readonly NotificationEventType EventType;

        public readonly T Data;
    }
}
