/*
 * Holds a Windows file time, a count of 100-nanosecond ticks since 1601 UTC, and converts it to a
 * UTC DateTime, returning DateTime.MaxValue when the value would go past it.
 */
using System;

namespace Jalderia.Common.Security.SSPI
{
    public struct TimeStamp
    {
        private long time;

        public static readonly DateTime Epoch = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public DateTime ToDateTime()
        {
            var ticks = (ulong)(time + Epoch.Ticks);

            if (ticks > (ulong)DateTime.MaxValue.Ticks)
            {
                return DateTime.MaxValue;
            }
            else
            {
                return DateTime.FromFileTimeUtc(time);
            }
        }
    }
}
