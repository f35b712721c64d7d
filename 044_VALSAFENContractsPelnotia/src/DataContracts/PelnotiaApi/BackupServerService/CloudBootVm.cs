/*
 * Serializable data contract holding a user name and a system name for one cloud-boot VM.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService
{
    [DataContract]
    public class CloudBootVm
    {
        [DataMember]
        public string UserName { get; set; }
        [DataMember]
        public string SystemName { get; set; }
    }
}
