/*
 * Serializable enum of schedule recurrence kinds; Unknown comes first, so it has value zero and is
 * the default.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.ImageStream
{
    [DataContract(Namespace = "schedules.example")]
    public enum ScheduleType
    {
        [EnumMember]
        Unknown,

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
