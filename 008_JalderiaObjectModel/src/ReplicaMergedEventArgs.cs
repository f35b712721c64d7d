/*
 * Event data for a merged replica: source and target ids, the replica's creation and modification
 * times, the time it was requested, and its contents as a DataSet.
 */
using System;
using System.Data;

namespace Jalderia.ObjectModel
{
    public class ReplicaMergedEventArgs : EventArgs
    {
        public Guid SourceId { get; set; }
        public Guid TargetId { get; set; }

        public DateTime ReplicaCreationTime { get; set; }
        public DateTime ReplicaModificationTime { get; set; }

        public DateTime RequestReplicaTime { get; set; }

        public DataSet Replica { get; set; }
    }
}
