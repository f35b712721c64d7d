/*
 * Returns cleanup queue items and a MethodResult. QueueItems is optional, so an absent list
 * arrives as null, not empty.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "GetCleanupQueueResult", Namespace = "filevault.example")]
    public class GetCleanupQueueResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }

        [DataMember]
        public List<CleanupQueueItem> QueueItems { get; set; }
    }
}
