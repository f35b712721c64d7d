using System;
using VALSAFEN.Client.Core.Agent;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.SDK
{
    /// <summary>
    /// The SDK host's link to the agent host of the same service: SdkServer queues, cancels, pauses
    /// and resumes online backups and asks whether the agent is idle through Agent, an AgentProxy
    /// channel to the agent endpoint whose callbacks come back here. The SDK reports its own jobs
    /// through the callback manager, so the agent's backup callbacks need no answer.
    /// </summary>
    public sealed class ObraLioServiceMonitor : IAgentMonitor
    {
        public ObraLioServiceMonitor(ICrossHostContext crossHostContext)
        {
            Guard.AgainstNull(crossHostContext, nameof(crossHostContext));
            Agent = new AgentProxy(this);
        }

        public IAgent Agent { get; }

        public void BackupSessionStarted(BackupType type, string username) { }
        public void BackupSessionRunning(BackupType type, string username) { }
        public AfterCompleteActions BackupSessionCompleted(BackupType type, string username, string error) => AfterCompleteActions.None;
        public void FileStarted(string file, long fileSize, FileStatus fileStatus) { }
        public void BytesProcessed(long chunkSize) { }
        public void BytesUploaded(long chunkSize) { }
        public void Uploaded(string filePath, long fileSize) { }
        public void FileFailed(string filePath, long fileSize) { }
        public void FileStatus(string file, FileStatus status) { }
        public void UnchangedFiles(long filesCount, long filesSize) { }
        public void SetBackupSummary(BackupSummary summary) { }
        public void Notify(MessageType messageType, string message) { }
        public void StatusChanged(AgentStatus status) { }
        public void Ping(BackupStateCounters statistics) { }
        public void UploadedFileFailed(long size) { }
        public void SetBytesToProcess(long size) { }
        public void FileProcessed(string filePath, long fileSize) { }
        public void DatabaseUploaded(string name) { }
        public void DatabaseUnavailable(string name) { }
        public void NotifyBackupStateChanged(BackupStateCounters statistics) { }
        public void NotifyInstantSpeedChanged(long avgSpeedPerSecond) { }
        public void BackupQueuePaused() { }
        public void BackupQueueResumed() { }
    }
}
