/*
 * Asks to send a PIN over a required transport. Phone number and e-mail are optional, and nothing
 * here ties either one to the chosen transport.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    [DataContract]
    public class SendPinRequest : BaseMfaRequest
    {
        [DataMember(IsRequired = true)] 
        public PinTransport PinTransport { get; set; }

        [DataMember] 
        public string PhoneNumber { get; set; }
        
        [DataMember] 
        public string Email { get; set; }
    }
}
