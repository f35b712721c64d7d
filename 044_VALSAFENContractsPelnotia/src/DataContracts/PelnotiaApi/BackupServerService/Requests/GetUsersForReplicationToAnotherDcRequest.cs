/*
 * Names the source backup server and carries a manual-replication flag, which reads as false when
 * absent.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService.Requests
{
    using System.Runtime.Serialization;

    [DataContract]
    public class GetUsersForReplicationToAnotherDcRequest
    {
        [DataMember]
        public string SrcBackupServerName { get; set; }

        [DataMember]
        public bool IsManualReplication { get; set; }
    }
}
