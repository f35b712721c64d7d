/*
 * Task event ids stored as a long, each with an explicit value; no member has 2 or 4, so
 * TaskFinished is 3.
 */
using System;

namespace Jalderia.ObjectModel.Notifications
{
    [Serializable()]
    public enum TaskNotificationEventId : long
    {
        None = 0,
        TaskStarted = 1,
        TaskFinished = 3,
        TaskTerminated = 5,
        TaskCancelled = 6,
        TaskTimeout = 7
    }
}
