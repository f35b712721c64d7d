/*
 * Reply to queuing cleanup jobs, with a MethodResult and a list of CleanupQueueItem, the same item
 * type GetCleanupQueueResult returns.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "QueueCleanupJobResult", Namespace = "filevault.example")]
    public class QueueCleanupJobResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }

        [DataMember]
        public List<CleanupQueueItem> QueueItems { get; set; }
    }
}
