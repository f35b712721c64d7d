/*
 * Data contract with two boolean members for local backup: an on switch and DestinationFolder.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class LocalBackupSettingsContract
    {
        [DataMember]
        public bool IsOn { get; set; }

        [DataMember]
        public bool DestinationFolder { get; set; }
    }
}
