using System;

namespace VALSAFEN.SharedContext.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The same clock time, marked as local time (a time sent without a kind is taken as local).
        /// </summary>
        public static DateTime AsLocalTime(this DateTime that) => DateTime.SpecifyKind(that, DateTimeKind.Local);
    }
}
