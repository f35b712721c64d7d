/*
 * Gives each month one bit, from January at bit 0 to December at bit 11, so month m maps to 1 <<
 * (m - 1): March is 1 << 2 = 0x4. AllMonths, 0xFFF, sets all twelve bits, and NoneMonth is zero.
 * For example, March | June is 0x4 + 0x20 = 0x24.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Shedule
{
    [DataContract(Namespace = "dorbevex.com")]
    [Flags]
    public enum Months
    {
        [EnumMember]
        January = 0x1,
        [EnumMember]
        February = 0x2,
        [EnumMember]
        March = 0x4,
        [EnumMember]
        April = 0x8,
        [EnumMember]
        May = 0x10,
        [EnumMember]
        June = 0x20,
        [EnumMember]
        July = 0x40,
        [EnumMember]
        August = 0x80,
        [EnumMember]
        September = 0x100,
        [EnumMember]
        October = 0x200,
        [EnumMember]
        November = 0x400,
        [EnumMember]
        December = 0x800,
        [EnumMember]
        AllMonths = 0xFFF,
        [EnumMember]
        NoneMonth = 0x0
    }

}
