/*
 * Network share as a data contract. RemoteName is required, so deserializing without it fails,
 * while Credentials may be left out.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class NetShareContract
    {
        [DataMember(IsRequired = true)]
        public string RemoteName { get; set; }

        [DataMember]
        public CredentialsContract Credentials { get; set; }
    }
}
