/*
 * Pairs a user name with its token type; TokenAuthInfo compares names case-insensitively and maps
 * Type to an MFA account kind.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// UserNameAndType
    /// </summary>
    [System.Serializable]
    [DataContract]
    public class UserNameAndType
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public AuthenticationTokenType Type { get; set; }
    }
}
