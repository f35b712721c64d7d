/*
 * Sign-in result made of the IdentityContract that holds the SDK token, plus a separate server
 * auth token string.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class SignInResponse
    {
        [DataMember]
        public IdentityContract Identity { get; set; }

        [DataMember]
        public string ServerAuthToken { get; set; }
    }
}
