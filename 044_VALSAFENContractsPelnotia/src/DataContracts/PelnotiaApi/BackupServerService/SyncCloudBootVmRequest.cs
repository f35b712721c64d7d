/*
 * Request contract that sends a list of CloudBootVm entries together with one BackupMetadataServer
 * object as serialized data members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService
{
    [DataContract]
    public class SyncCloudBootVmRequest
    {
        [DataMember]
        public List<CloudBootVm> Vms { get; set; }

        [DataMember]
        public BackupMetadataServer BackupMetadataServer { get; set; }
    }
}
