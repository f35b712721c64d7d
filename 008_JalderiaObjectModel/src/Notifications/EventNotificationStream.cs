using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Notifications
{
    /// <summary>
    /// The component is fixed here and cannot be set, so every event stream reports the same flag.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Describes a collection of event notifications that is formed on the base of a filter with unified settings
    /// </summary>
    public class EventNotificationStream : NotificationStream
    {
        /// <summary>
        /// Gets a component flag for which the notification is related
        /// </summary>
        public override JalderiaComponentFlag Component { get { return JalderiaComponentFlag.EventMonitoringComponent; } }
    }
}
