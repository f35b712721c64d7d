/*
 * Base for requests carrying a required identity, exposed through IIdentityContainer.GetIdentity,
 * which returns the Identity property as is.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class AuthorizedRequest : IIdentityContainer
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)] public IdentityContract Identity { get; set; }

        public IdentityContract GetIdentity()
        {
            return Identity;
        }
    }
}
