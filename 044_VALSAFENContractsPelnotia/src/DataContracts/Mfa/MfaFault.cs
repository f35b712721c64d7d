/*
 * Error payload for multi-factor calls: a service status value and a message text.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa
{
    [DataContract]
    public class MfaFault
    {
        [DataMember]
        public MfaServiceStatus Status { get; set; }
        
        [DataMember]
        public string Message { get; set; }
    }
}
