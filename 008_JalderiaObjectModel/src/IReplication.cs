/*
 * Declares database replica exchange between a source and target id: the replicaState DataSet made
 * by BuildReplicaState is the input BuildReplica takes, and a built replica with its times is what
 * MergeReplica takes, reporting a ReplicaRejectReason. The request, wait and Replicate calls work
 * per client id, and ReplicaMerged is an event callers subscribe to.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Jalderia.Common;
using Jalderia.Common.Security;


namespace Jalderia.ObjectModel
{
    /// <summary>
    /// A Flags enum, so Merging | Distribution = 0x03 names both modes at once.
    /// </summary>
    [Flags]
    [Serializable]
    public enum ReplicationMode
    {
        None            = 0x00,
        Merging         = 0x01,
        Distribution    = 0x02,
    }

    /// <summary>
    /// Not a Flags enum, so Built and Merged are separate states and are compared by equality.
    /// </summary>
    [Serializable]
    public enum ReplicaState
    {
        None  = 0x00,
        Built = 0x01,
        Merged = 0x02
    }

    /// <summary>
    /// Sequential codes rather than bits even though the type is long, so for example Pending |
    /// Alien gives 0x06, which is Irrelevant; compare these values by equality only.
    /// </summary>
    [Serializable]
    public enum ReplicaRejectReason : long
    {
        None = 0x00,
        Removed = 0x01,
        Pending = 0x02,
        Offline = 0x03,
        Alien = 0x04,
        Outdated = 0x05,
        Irrelevant = 0x06,
        Recovery = 0x07,
        MachineNameConflicted = 0x08
    }

    [RemotingShareInterface]
    public interface IReplication
    {
        [AllowedRole(Permission.Read)] event EventHandler<ReplicaMergedEventArgs> ReplicaMerged;

        ReplicaRejectReason MergeReplica(Guid sourceId, Guid targetId, DataSet replica, 
                                  DateTime requestReplicaTime, DateTime creationTime, DateTime modificationTime);

        bool BuildReplica(Guid sourceId, Guid targetId, DataSet replicaState, 
                          out DataSet replica, out DateTime creationTime, out DateTime modificationTime );

        void BuildReplicaState(Guid sourceId, Guid targetId, out DataSet replicaState); 
     
        //--Non Build\Merge replica functions. They are used for retries(without reopening database)
        [AllowedRole(Permission.Write)] DateTime RequestReplica( Guid clientId );
        [AllowedRole(Permission.Write)] bool WaitReplica( Guid clientId, DateTime requestTime, int timeout );
        [AllowedRole(Permission.Write)] bool WaitReplica(Guid clientId, DateTime requestTime, int timeout, ReplicationMode mode);
        DateTime UtcNow { [AllowedRole(Permission.Read)] get; }
        [AllowedRole(Permission.Write)] bool Replicate( Guid clientId );
        [AllowedRole(Permission.Read)] DateTime GetReplicaModificationTime( );
        /// <summary>
        /// This overload takes no request time and returns the reject reason through an out
        /// parameter.
        /// </summary>
        [AllowedRole(Permission.Write)] bool WaitReplica(Guid clientId, int timeout, out ReplicaRejectReason rejectReason);
    }

}
