/*
 * Schedule frequency enum stored in a byte, running from Hourly = 0 to Monthly = 3.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Enums
{
    [DataContract]
    public enum ScheduleTypeContract : byte
    {
        [EnumMember]
        Hourly,

        [EnumMember]
        Daily,

        [EnumMember]
        Weekly,

        [EnumMember]
        Monthly
    }
}
