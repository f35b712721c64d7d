using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Notifications
{
    /// <summary>
    /// Field ids 1 to 4 are declared here and inherited. Subclasses number their own fields after
    /// them: EventNotification from 6, TaskNotification from 5. This keeps ids unique within one
    /// notification type. EventOid carries no field id, unlike every other field of
    /// EventNotification. The default NotificationEventId field id of 1 points at EventId here. A
    /// subclass that moves its event id elsewhere must pass that field's id to the two-argument
    /// attribute constructor. Renumbering any field changes what stored filters and templates refer
    /// to by id.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Describes an event notification that is based on the event collection statement
    /// </summary>
    public class Notification
    {
        /// <summary>
        /// An identifier of an event that has been notified
        /// </summary>
        [NotificationField(1)]
        public long EventId;

        /// <summary>
        /// Severity level of the notification
        /// </summary>
        [NotificationField(2)]
        public NotificationLevel Level;
        /// <summary>
        /// A time when the notification has been generated
        /// </summary>
        [NotificationField(3)]
        public DateTime CreationTime;
        /// <summary>
        /// A flag of a JALDERIA component that issued the event
        /// </summary>
        [NotificationField(4)]
        public JalderiaComponentFlag Component;
    }

    /// <summary>
    /// Describes an event notification that is based on the event collection statement
    /// </summary>
    [NotificationEventId(typeof(EventNotificationEventId))]
    public class EventNotification : Notification
    {

        /// <summary>
        /// A unique event object identifier in integer data base
        /// </summary>
        public long EventOid;

        /// <summary>
        /// A unique identifier of the event in integer data base
        /// </summary>
        [NotificationField(6)]
        public int Id;
        /// <summary>
        /// A string identifier of the event
        /// </summary>
        [NotificationField(7)]
        public JalderiaEventType Type;
        /// <summary>
        /// A severety level of the event
        /// </summary>
        [NotificationField(8)]
        public JalderiaEventSeverity Severity;

        /// <summary>
        /// A name of the computer that is target for the compenent that issued the event
        /// </summary>
        [NotificationField(9)]
        public string TargetComputerName;
        /// <summary>
        /// An identifier of the computer that is target for the compenent that issued the event
        /// </summary>
        [NotificationField(10)]
        public Guid TargetComputerId;

        /// <summary>
        /// A name of the computer that is source for the compenent that issued the event
        /// </summary>
        [NotificationField(11)]
        public string SourceComputerName;
        /// <summary>
        /// An identifier of the computer that is source for the compenent that issued the event
        /// </summary>
        [NotificationField(12)]
        public Guid SourceComputerId;

        /// <summary>
        /// A name of the backup policy that is was invoked at the time when the event occured
        /// </summary>
        [NotificationField(13)]
        public string PolicyName;
        /// <summary>
        /// An identifier of the backup policy that is was invoked at the time when the event occured
        /// </summary>
        [NotificationField(14)]
        public Guid PolicyId;

        /// <summary>
        /// An identifier of the task that was performed at the time when the event occured
        /// </summary>
        [NotificationField(15)]
        public Guid TaskId;

        /// <summary>
        /// A name of a storage where backup files are stored
        /// </summary>
        [NotificationField(16)]
        public string StorageName;
        /// <summary>
        /// An identifier of a storage where backup files are stored
        /// </summary>
        [NotificationField(17)]
        public Guid StorageId;

        /// <summary>
        /// A flag of the component that issued the event
        /// </summary>
        [NotificationField(18)]
        public JalderiaComponentFlag ComponentFlag;
        /// <summary>
        /// A source of the event to understand in which context the event occured
        /// </summary>
        [NotificationField(19)]
        public JalderiaComponentSource ComponentSource;

        /// <summary>
        /// An identifier of a thread of the component that generated the event
        /// </summary>
        [NotificationField(20)]
        public int ThreadId;

        /// <summary>
        /// States whether the event has additional data as attachment
        /// </summary>
        [NotificationField(21)]
        public bool HasAttachment;

        /// <summary>
        /// A message string of the event
        /// </summary>
        [NotificationField(22)]
        public string Message;
        /// <summary>
        /// A name of an account that performed a component action that generated the event
        /// </summary>
        [NotificationField(23)]
        public string IdentityName;
        /// <summary>
        /// A name of a component that generated the event
        /// </summary>
        [NotificationField(24)]
        public string Name;

        /// <summary>
        /// Serialized event attachment
        /// </summary>
        [NotificationField(25)]
        public string Data;
    }
}
