/*
 * Fault data carrying only an AuthenticationCode string; its explicit constructor is empty and
 * adds nothing.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Faults
{
    [DataContract]
    public class InvalidAuthenticationTokenFault
    {
        [DataMember]
        public string AuthenticationCode { get; set; }

        public InvalidAuthenticationTokenFault()
        {
        }
    }
}
