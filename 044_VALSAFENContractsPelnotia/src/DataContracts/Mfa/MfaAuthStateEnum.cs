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
        Blocked,

        // States the client reads that have no name above; the server's numbers for them are not
        // known, so they follow on.
        [EnumMember]
        AuthenticationPinSent,
        [EnumMember]
        OtpEmailSms,
        [EnumMember]
        Totp,
        [EnumMember]
        SignInExecutor,
        [EnumMember]
        Trusted,
        // The expired-PIN/code and too-many-tries states the 039 PIN and authenticator steps read.
        [EnumMember]
        MfaPinIsExpired,
        [EnumMember]
        SmsCodeExpired,
        [EnumMember]
        TotpTryCodeAmountExceed,

        // The client's names for states above (not on the wire); Passed and NotUsed are the two
        // that MfaAuthStateEnum.IsSuccess lets through.
        [System.Xml.Serialization.XmlIgnore] Passed = Ok,
        [System.Xml.Serialization.XmlIgnore] NotUsed = Disabled,
        [System.Xml.Serialization.XmlIgnore] Success = Ok,
        // 067's name for the state that asks for a PIN before sign-in.
        [System.Xml.Serialization.XmlIgnore] PinRequired = NeedPin
    }
}
