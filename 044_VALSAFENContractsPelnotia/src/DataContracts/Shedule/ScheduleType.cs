/*
 * Unknown is zero, so an unset schedule reads as Unknown. Hourly through Monthly take 1 to 4,
 * which matches BackupSetScheduleType.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Shedule
{
    [DataContract(Namespace = "dorbevex.com")]
    public enum ScheduleType
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Hourly,
        [EnumMember]
        Daily,
        [EnumMember]
        Weekly,
        [EnumMember]
        Monthly,
    }

}
