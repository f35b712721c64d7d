/*
 * Identifies the backup metadata server by an integer id, which is 0 when absent.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService.Requests
{
    using System.Runtime.Serialization;

    [DataContract]
    public class GetUsersWithRetentionPolicyRequest
    {
        [DataMember]
        public int BackupMetadataServerId { get; set; }
    }
}
