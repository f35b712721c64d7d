using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    /// <summary>
    /// With no explicit namespace, the data contract takes its default namespace, not the one the
    /// other enums set.
    /// </summary>
    [DataContract]
    public enum DeviceAuthDuration
    {
        [EnumMember]
        Temporary,
        [EnumMember]
        Permanent,
    }
}
