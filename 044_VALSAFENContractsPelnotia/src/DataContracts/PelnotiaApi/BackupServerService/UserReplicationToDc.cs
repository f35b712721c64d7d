/*
 * Names a user together with the destination backup server and cluster id for replication; the id
 * reads as 0 when absent.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService
{
    using System.Runtime.Serialization;

    [DataContract]
    public class UserReplicationToDc
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string DestBackupServerName { get; set; }

        [DataMember]
        public int DestBackupClusterID { get; set; }
    }
}
