using System;
using Jalderia.Common;

namespace Jalderia.ObjectModel.Notifications
{
    /// <summary>
    /// Describes an event notification that is based on the task monitoring statement
    /// </summary>
    [NotificationEventId(typeof(TaskNotificationEventId))]
    public class TaskNotification : Notification
    {
        /// <summary>
        /// An identifier of a policy which task caused a notification
        /// </summary>
        [NotificationField(5)]
        public Guid PolicyId;
        /// <summary>
        /// A name of a policy which task caused a notification
        /// </summary>
        [NotificationField(6)]
        public string PolicyName;
        /// <summary>
        /// A type of a policy which the task is associated
        /// </summary>
        [NotificationField(7)]
        public JalderiaPolicyType PolicyType;

        /// <summary>
        /// A current state of the task
        /// </summary>
        [NotificationField(8)]
        public TaskState State;
        /// <summary>
        /// A result status of the task
        /// </summary>
        [NotificationField(9)]
        public TaskResultStatus ResultStatus;
        /// <summary>
        /// A description of a resource that is target of the task
        /// </summary>
        [NotificationField(10)]
        public string Target;
        /// <summary>
        /// A number of subtasks
        /// </summary>
        [NotificationField(11)]
        public Int64 SubtaskCount;
        /// <summary>
        /// A level of the task in hierarchical task tree
        /// </summary>
        [NotificationField(12)]
        public Int32 HierarchyLevel;
        /// <summary>
        /// A flag indicates whether the task is enclosing
        /// </summary>
        [NotificationField(13)]
        public bool IsComposite;
        /// <summary>
        /// An identifier of a task activity
        /// </summary>
        [NotificationField(14)]
        public Guid ActivityId;
        /// <summary>
        /// A component flag which generates task
        /// </summary>
        [NotificationField(15)]
        public JalderiaComponentFlag ActivityComponent;
        /// <summary>
        /// A flag indicates whether the task is a result of policy validation
        /// </summary>
        [NotificationField(16)]
        public bool IsValidation;
        /// <summary>
        /// Duration of the task execution
        /// </summary>
        [NotificationField(17)]
        public TimeSpan Duration;
        /// <summary>
        /// Names of current task target resources.
        /// </summary>
        [NotificationField(18)]
        public string TargetNames;
        /// <summary>
        /// Described usage of backup destination milestones during the task execution.
        /// </summary>
        [NotificationField(19)]
        public string BackupDestinations;
        /// <summary>
        /// Size of the data, which had to be saved by the task.
        /// </summary>
        [NotificationField(20)]
        public SizeInfo BackupDataSizes;
    }

    /// <summary>
    /// Like EventNotificationStream, the component is fixed rather than stored. TaskNotification
    /// numbers its own fields from 5 to 20 after the four inherited ones. Its BackupDataSizes field
    /// is a SizeInfo, which formats a byte count with a unit letter and precision.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Describes a collection of task notifications that is formed on the base of a filter with unified settings
    /// </summary>
    public class TaskNotificationStream : NotificationStream
    {
        /// <summary>
        /// Gets a component flag for which the notification is related
        /// </summary>
        public override JalderiaComponentFlag Component { get { return JalderiaComponentFlag.TaskMonitoringComponent; } }
    }
}
