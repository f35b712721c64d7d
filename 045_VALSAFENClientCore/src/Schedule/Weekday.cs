/*
 * Weekday bit flags, with Monday as 1 through Sunday as 64, combined with OR; Weekends is 96 and
 * Workdays is 31.
 */
using System;

namespace VALSAFEN.Client.Core.Schedule
{
    [Flags]
    public enum Weekday
    {
        NotSet = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64,
        Weekends = Saturday | Sunday,
        Workdays = Monday | Tuesday | Wednesday | Thursday | Friday
    }
}
