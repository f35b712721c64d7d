/*
 * Bit flags for months, one bit each from January (0x001) to December (0x800), so several months
 * combine with bitwise OR into one short.
 */
using System;

namespace VALSAFEN.Integration.Scheduler2
{
    [Flags]
    public enum MonthsOfTheYear : short
    {
        January =   0x001,
        February =  0x002,
        March =     0x004,
        April =     0x008,
        May =       0x010,
        June =      0x020,
        July =      0x040,
        August =    0x080,
        September = 0x100,
        October =   0x200,
        November =  0x400,
        December =  0x800
    }
}
