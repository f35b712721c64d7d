/*
 * Value type holding a date and time as eight 16-bit unsigned fields, from year down to
 * milliseconds, in this order.
 */
namespace DorbeVex.Common
{
    public struct SystemTime
    {
        public ushort Year;
        public ushort Month;
        public ushort DayOfWeek;
        public ushort Day;
        public ushort Hour;
        public ushort Minute;
        public ushort Second;
        public ushort Milliseconds;
    }
}
