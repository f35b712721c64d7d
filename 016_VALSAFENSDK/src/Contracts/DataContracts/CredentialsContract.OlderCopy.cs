/*
 * Data contract that pairs a login with a password; NetShareContract uses it for share
 * credentials.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class CredentialsContract
    {
        [DataMember]
        public string Login { get; set; }

        [DataMember]
        public string Password { get; set; }
    }
}
