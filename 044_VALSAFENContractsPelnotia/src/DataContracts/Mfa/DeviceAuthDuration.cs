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

        // Durations the client asks for; the server's numbers for them are not known, so they
        // follow on.
        [EnumMember]
        KeepForOneMoreOperation,

        [EnumMember]
        OneHour,
    }
}
