/*
 * Wrapper that sends optional multi-factor data along with a request to fetch an application user.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace VALSAFEN.Contracts.Pelnotia.ApplicationUser
{
    [DataContract]
    public class GetAppUserAdditionalParameters
    {
        [DataMember]
        public MfaData MfaData { get; set; }
    }
}
