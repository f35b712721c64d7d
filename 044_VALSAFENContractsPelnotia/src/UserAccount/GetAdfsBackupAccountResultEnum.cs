/*
 * Result codes for the UserAccount backup-account call: Success is 0 and the other four take 1 to
 * 4 in declaration order.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount {
    [DataContract]
    public enum GetAdfsBackupAccountResultEnum {
        [EnumMember]
        Success = 0,

        [EnumMember]
        InvalidInputParameters,

        [EnumMember]
        UnexpectedError,

        [EnumMember]
        NoAdUserName,

        [EnumMember]
        NoBaForAdUser,
    }
}
