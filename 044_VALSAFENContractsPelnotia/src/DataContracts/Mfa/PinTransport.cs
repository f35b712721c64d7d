using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    /// <summary>
    /// Sms is pinned to zero, so an unset transport reads as Sms.
    /// </summary>
    [DataContract]
    public enum PinTransport
    {
        [EnumMember]
        Sms = 0,
        [EnumMember]
        Email,
        [EnumMember]
        TotpAuthApp,
    }
}
