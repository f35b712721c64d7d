/*
 * Values are plain, not flags, so one value names one audience, unlike SsoAudiences, whose flags
 * combine.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    [DataContract]
    public enum MfaAudience
    {
        [EnumMember]
        All,
        [EnumMember]
        AllDashUsers,
        [EnumMember]
        AllBackupAccounts,
        [EnumMember]
        AllDashAdmins,
    }
}
