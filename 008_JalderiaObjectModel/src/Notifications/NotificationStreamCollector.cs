using System;
using Jalderia.Base;

namespace Jalderia.ObjectModel.Notifications
{
    /// <summary>
    /// Represents a notification stream handler attached to a notification stream
    /// </summary>
    [Serializable]
    public class NotificationStreamCollector
    {
        /// <summary>
        /// An identifier of the notification collector that is associated with the handler
        /// </summary>
        public Guid CollectorId;
    }
}
