/*
 * Pairs an account login with a new server token and, unlike most requests, carries no identity.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class UpdateServerAuthTokenRequest
    {
        [DataMember] public string AccountLogin { get; set; }

        [DataMember] public string NewServerAuthToken { get; set; }
    }
}
