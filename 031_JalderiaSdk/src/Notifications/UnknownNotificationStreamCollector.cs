/*
 * Links a stream to a collector of unrecognised type, with an Error that only this assembly can
 * set.
 */
using System;
using Jalderia.ObjectModel.Notifications;
using Jalderia.Base;

namespace Jalderia.Sdk.Notifications
{
    public class UnknownNotificationStreamCollector : NotificationStreamCollector
    {
        internal UnknownNotificationStreamCollector(NotificationCollector collector):base(collector)
        {
        }

        public Exception Error { get; internal set; }
    }
}
