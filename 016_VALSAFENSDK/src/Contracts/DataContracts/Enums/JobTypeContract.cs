/*
 * Job kind enum stored in a byte: None = 0, Backup = 1, Recovery = 2, RefreshRecoveryInfo = 3.
 * Session contracts report it through JobType.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Enums
{
    [DataContract]
    public enum JobTypeContract : byte
    {
        [EnumMember]
        None,

        [EnumMember]
        Backup,

        [EnumMember]
        Recovery,

        [EnumMember]
        RefreshRecoveryInfo
    }
}
