using System;
using System.Collections;
using Jalderia.Base;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Notifications
{
    /// <summary>
    /// Describes a collection of notifications that is formed on the base of a filter with unified settings
    /// </summary>
    [Serializable]
    public abstract class NotificationStream
    {
        /// <summary>
        /// Gets a component flag for which the notification is related
        /// </summary>
        public abstract JalderiaComponentFlag Component { get; }

        /// <summary>
        /// Gets or sets a unique identifier of the notification
        /// </summary>
        public Guid StreamId { get; set; }
        /// <summary>
        /// Gets or sets a user-friendly name of the notification
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets a user-friendly description of the notification
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets a value that defines whether the notification enabled or disabled
        /// </summary>
        public bool Disable { get; set; }
        /// <summary>
        /// Gets or sets a time of notification creation
        /// </summary>
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Gets or sets a time of the latest modification time
        /// </summary>
        public DateTime ModificationTime { get; set; }
        /// <summary>
        /// Gets or sets a filter that is used to select a series of events of which notificastion is based
        /// </summary>
        public SearchFilter Filter { get; set; }
        /// <summary>
        /// Gets or sets an text templates that are used to generate a notification message
        /// </summary>
        public NotificationTextTemplate[] Templates { get; set; }
        /// <summary>
        /// Gets or sets as a collection that describes notification stream collectors
        /// </summary>
        /// <remarks>
        /// A <see cref="NotificationStream"/> is processed by one or many associated <see cref="NotificationStreamCollector"/>.
        /// </remarks>
        public System.Collections.Generic.IEnumerable<NotificationStreamCollector> StreamCollectors { get; set; }
    }
}
