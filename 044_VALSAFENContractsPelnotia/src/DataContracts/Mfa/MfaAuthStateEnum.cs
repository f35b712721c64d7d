using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    /// <summary>
    /// Unknown is pinned to zero; every later value follows in order, so a new state must be
    /// appended at the end to keep existing numbers.
    /// </summary>
    [DataContract]
    public enum MfaAuthStateEnum
    {
        [EnumMember]
        Unknown = 0,
        [EnumMember]
        Disabled,
        [EnumMember]
        Ok,
        [EnumMember]
        NeedPin,
        [EnumMember]
        NeedValidPin,
        [EnumMember]
        MfaSrvIsDown,
        [EnumMember]
        NeedDeviceId,
        [EnumMember]
        ExecutorTokenIsInvalid,
        [EnumMember]
        MfaInfoIsNotFound,
        [EnumMember]
        UnexpectedError,
        [EnumMember]
        EffectiveTokenIsInvalid,
        [EnumMember]
        NeedPinButOkForBaAuthInPD,
        [EnumMember]
        NeedTotpPin,
        [EnumMember]
        Blocked
    }
}
