/*
 * Serializable notification outcome: None 0, Success 1, Fail 2.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public enum NotificationEventType
    {
        None = 0,
        Success = 1,
        Fail = 2,
    }
}
