/*
 * Stands apart from AuthorizedRequest, carrying required credentials instead of an identity.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class SignInRequest
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)] public CredentialsContract Credentials { get; set; }
    }
}
