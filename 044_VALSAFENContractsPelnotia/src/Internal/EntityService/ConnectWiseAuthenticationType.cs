/*
 * The two authentication modes are numbered in order, and MemberImpersonation is zero, so it is
 * the default.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public enum ConnectWiseAuthenticationType
    {
        [EnumMember]
        MemberImpersonation,
        [EnumMember]
        MemberApi
    }
}
