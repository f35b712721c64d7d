/*
 * One page of audit entries, with an outcome code and a total count.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.AuditLogs
{
    [DataContract(Name = "AuditLogResponce", Namespace = "filevault.example")]
    public class AuditLogResponce
    {
        [DataMember]
        public ResponceResultEnum Result { get; set; }

        [DataMember]
        public AuditLog[] AuditLogs { get; set; }

        /// <summary>
        /// A plain int, so a count that is not filled in stays 0.
        /// </summary>
        [DataMember]
        public int TotalCount { get; set; }
    }
}
