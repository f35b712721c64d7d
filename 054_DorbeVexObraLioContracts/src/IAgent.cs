using System.Collections.Generic;
using System.ServiceModel;

namespace DorbeVex.ObraLio.Contracts
{
    /// <summary>
    /// A required session with a callback contract needs a duplex session channel, which the
    /// named-pipe binding provides. The namespace is part of the wire contract, so changing it
    /// breaks deployed peers.
    /// </summary>
    [ServiceContract(
        CallbackContract = typeof(IAgentMonitor),
        SessionMode = SessionMode.Required,
        Namespace = "http://dorbevex.com/")]
    // GetQueue's IReadOnlyCollection<Request> crosses the wire as a Request[], which both sides
    // must know to read it back into the interface type.
    [ServiceKnownType(typeof(Request[]))]
    public interface IAgent
    {
        /// <summary>
        /// One-way calls return once the message is sent; the caller never sees the agent's
        /// exceptions or completion.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Connect();
        
        [OperationContract(IsOneWay = true)]
        void Disconnect();

        [OperationContract(IsOneWay = true)]
        void NewBackupRequest(Request req);
        
        /// <summary>
        /// Initiate cache cleanup process
        /// </summary>
        /// <param name="req">Request to run the cache cleanup with</param>
        [OperationContract(IsOneWay = true)]
        void CleanupCache(CleanupCacheRequest req);
        
        /// <summary>
        /// Request-reply calls block the caller until the agent answers or the 60-second
        /// SendTimeout expires.
        /// </summary>
        [OperationContract]
        bool IsIdle();
        
        /// <summary>
        /// Cancel op one-way operation, which immediatelly sets IsCanceled flag to true
        /// </summary>        
        [OperationContract(IsOneWay = true)]
        void CancelBackup();
        /// <summary>
        /// Cancel all queued/running backups that match the given user name. 
        /// </summary>
        [OperationContract(IsOneWay = false)]
        void CancelBackups(string userName);

        /// <summary>
        /// Marks backup process as resumed, so monitor properly changes its status
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ResumeBackup();

        /// <summary>
        /// Marks backup process as paused, so monitor properly changes its status
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void PauseBackup();

        /// <summary>
        /// Returns a list of the failed files which were processed
        /// during the backup session
        /// </summary>
        [OperationContract]
        FileGroup[] GetFailedFiles();

        /// <summary>
        /// Verify whether process has write permissions to the directory path
        /// </summary>
        [OperationContract()]
        bool ProcessHasWritePermission(ProcessHasWritePermissionRequest request);

        /// <summary>
        /// Marks agent to re-read throttling settings
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ReloadThrottlingSettings();

        [OperationContract]
        AgentStatus GetStatus();

        [OperationContract]
        void SoftRestart(Request scheduleRequest);

        [OperationContract(IsOneWay = true)]
        void ReloadSchedulingSettings();

        /// <summary>
        /// The caller blocks until the agent acknowledges the pause.
        /// </summary>
        [OperationContract]
        void PauseBackupQueue(long autoResumeTimeMs);

        [OperationContract]
        void ResumeBackupQueue();

        [OperationContract]
        IReadOnlyCollection<Request> GetQueue();

        [OperationContract(IsOneWay = true)]
        void PullRemotePolicies();
    }
}
