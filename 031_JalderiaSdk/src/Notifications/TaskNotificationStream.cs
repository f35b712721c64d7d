/*
 * Declares task notification streams, each bound to the Scheduler component through the base
 * constructor.
 */
using Jalderia.Base;

namespace Jalderia.Sdk.Notifications
{
    public sealed class TaskNotificationStream : NotificationStreamHelper<TaskNotificationSearchFields, TaskEventId>
    {
        public TaskNotificationStream(Infrastructure infrastructure) : base(infrastructure, ComponentId.Scheduler)
        {
        }
    }
}
