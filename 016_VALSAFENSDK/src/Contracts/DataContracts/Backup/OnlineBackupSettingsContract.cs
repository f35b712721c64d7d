/*
 * Online backup settings contract: a required fileset to protect and an optional array of network
 * shares, as assembled by OnlineBackupSettingsContractCreator.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class OnlineBackupSettingsContract
    {
        [DataMember(IsRequired = true)]
        public FilesetContract ProtectFileset { get; set; }

        [DataMember]
        public NetShareContract[] NetShares { get; set; }
    }
}
