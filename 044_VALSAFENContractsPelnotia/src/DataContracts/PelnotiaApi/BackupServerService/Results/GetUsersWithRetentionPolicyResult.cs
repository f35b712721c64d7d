/*
 * Returns the names of users with a retention policy as a plain string list, which may be null.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService.Results
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetUsersWithRetentionPolicyResult
    {
        [DataMember]
        public List<string> UsersWithRetentionPolicy { get; set; }
    }
}
