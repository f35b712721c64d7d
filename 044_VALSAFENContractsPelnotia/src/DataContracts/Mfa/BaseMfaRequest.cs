/*
 * Abstract base holding the four required members shared by the derived multi-factor request
 * contracts. The serializer writes these base members before any derived ones, and DeviceId here
 * is a string while MfaData uses a Guid.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    [DataContract]
    public abstract class BaseMfaRequest : IAuthTokenHolder
    {
        [DataMember(IsRequired = true)]
        public string DeviceId { get; set; }

        [DataMember(IsRequired = true)]
        public string AuthenticationToken { get; set; }

        [DataMember(IsRequired = true)]
        public string UserName { get; set; }

        [DataMember(IsRequired = true)]
        public MfaAccountType AccountType { get; set; }
    }
}
