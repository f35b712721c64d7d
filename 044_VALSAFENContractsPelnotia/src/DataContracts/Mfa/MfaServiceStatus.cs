using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    /// <summary>
    /// Success is zero and is also the default of an unset status. InvalidPin and ExpiredPin tell a
    /// wrong PIN apart from a lapsed one.
    /// </summary>
    [DataContract]
    public enum MfaServiceStatus
    {
        [EnumMember]
        Success,
        [EnumMember]
        InvalidInputParameters,
        [EnumMember]
        InvalidAuthToken,
        [EnumMember]
        SmsProviderError,
        [EnumMember]
        InvalidPin,
        [EnumMember]
        ExpiredPin,
        [EnumMember]
        UnexpectedError
    }
}
