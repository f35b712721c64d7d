/*
 * Names a remote share, with optional credentials for reaching it.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Backup
{
    [DataContract]
    public class NetShareContract
    {
        /// <summary>
        /// Required on read, and a null RemoteName makes serialization throw because defaults may
        /// not be omitted.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public string RemoteName { get; set; }

        [DataMember] public CredentialsContract Credentials { get; set; }
    }
}
