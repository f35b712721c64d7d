/*
 * Asks for a PIN with an authentication token, optionally over the alternative transport; it does
 * not derive from BaseMfaRequest.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    [DataContract]
    public class RequestPinRequest
    {
        [DataMember]
        public string AuthenticationToken { get; set; }

        [DataMember]
        public bool UseAlternativeTransport { get; set; }
    }
}
