/*
 * Event ids stored as a long: Error is 1, Warning 2, Information 3 and Debug 4.
 */
using System;

namespace Jalderia.ObjectModel.Notifications
{
    [Serializable()]
    public enum EventNotificationEventId : long
    {
        None = 0,
        Error,
        Warning,
        Information,
        Debug
    }
}
