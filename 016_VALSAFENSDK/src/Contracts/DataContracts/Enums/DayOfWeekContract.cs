/*
 * Day-of-week enum stored in a byte, running from Monday = 0 to Sunday = 6. System.DayOfWeek
 * starts at Sunday = 0, so the values do not map one to one.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Enums
{
    [DataContract]
    public enum DayOfWeekContract : byte
    {
        [EnumMember]
        Monday,

        [EnumMember]
        Tuesday,

        [EnumMember]
        Wednesday,

        [EnumMember]
        Thursday,

        [EnumMember]
        Friday,

        [EnumMember]
        Saturday,

        [EnumMember]
        Sunday
    }
}
