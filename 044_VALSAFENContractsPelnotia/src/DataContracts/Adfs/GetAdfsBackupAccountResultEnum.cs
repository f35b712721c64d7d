/*
 * Result codes for a backup-account lookup: Success is fixed at 0 and the other six take 1 to 6 in
 * declaration order, so reordering members changes their numbers.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Adfs {
    [DataContract]
    public enum GetAdfsBackupAccountResultEnum {
        [EnumMember]
        Success = 0,

        [EnumMember]
        InvalidInputParameters,

        [EnumMember]
        UnexpectedError,

        [EnumMember]
        AdfsTokenCheckFailed,

        [EnumMember]
        AdfsClaimsAreInvalid,

        [EnumMember]
        AdfsIsNotConfiguredForEntity,

        [EnumMember]
        ThereIsNoMatchingBackupAccount,
    }
}
