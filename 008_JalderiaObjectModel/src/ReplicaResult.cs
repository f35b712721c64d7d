/*
 * Serializable result record for a replica: source and target ids, creation time, state, reject
 * reason, and an exception field for errors.
 */
using System;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public class ReplicaResult
    {
        public Guid SourceId;
        public Guid TargetId;
        public DateTime ReplicaCreationTime;
        public ReplicaState State;
        public ReplicaRejectReason RejectReason;
        public Exception Error;
    }
}
