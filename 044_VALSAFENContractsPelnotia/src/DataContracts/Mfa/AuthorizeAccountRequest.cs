/*
 * Multi-factor authorization request: the inherited base members, plus the PIN, whether the
 * authorization is temporary, and client-side and server-side IP strings.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Auth;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    [DataContract]
    public class AuthorizeAccountRequest : BaseMfaRequest
    {
        [DataMember(IsRequired = true)]
        public string Pin { get; set; }

        /// <summary>
        /// Required bool, so the sender must write it even when it is false.
        /// </summary>
        [DataMember(IsRequired = true)]
        public bool IsTemporary { get; set; }

        [DataMember(IsRequired = false)]
        public string IpDetectedOnServer { get; set; }

        [DataMember(IsRequired = false)]
        public string IpProvidedByClient { get; set; }
    }
}
