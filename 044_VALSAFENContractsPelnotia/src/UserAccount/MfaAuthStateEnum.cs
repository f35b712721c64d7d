/*
 * Lists the states a multi-factor authentication check can report, as a data contract whose
 * members serialize by their names.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
    [DataContract()]
    public enum MfaAuthStateEnum
    {
        [EnumMember()]
        Unknown = 0,
        [EnumMember()]
        Disabled,
        [EnumMember()]
        Ok,
        [EnumMember()]
        NeedPin,
        [EnumMember()]
        NeedValidPin,
        [EnumMember()]
        MfaSrvIsDown,
        [EnumMember()]
        NeedDeviceId,
        [EnumMember()]
        ExecutorTokenIsInvalid,
        [EnumMember()]
        MfaInfoIsNotFound,
        [EnumMember()]
        UnexpectedError,
    }
}
