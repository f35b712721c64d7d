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
        // 039 MfaAuthViewModel's name for Email (not on the wire).
        [System.Xml.Serialization.XmlIgnore]
        Mail = Email,
    }
}
