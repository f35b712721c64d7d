/*
 * Levels ordered Information 1, Error 2, Warning 3, with None at 0.
 */
using System;

namespace Jalderia.ObjectModel.Notifications
{
    [Serializable()]
    public enum NotificationLevel
    {
        None = 0,
        Information,
        Error,
        Warning
    }
}
