/*
 * Returns a list of UserReplicationToDc entries, each naming a user with a destination server and
 * cluster.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService.Results
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetUsersForReplicationToAnotherDcResult
    {
        [DataMember]
        public List<UserReplicationToDc> UsersForReplication { get; set; }
    }
}
