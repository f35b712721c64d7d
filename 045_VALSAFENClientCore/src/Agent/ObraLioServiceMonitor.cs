using System;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Agent
{
    /// <summary>
    /// The SDK server's link to the backup agent: Agent is the agent's duplex proxy with this
    /// monitor as its callback. The SDK learns of sessions through the shared agent event bus
    /// (ICrossHostContext), so the agent's callbacks are received and dropped here.
    /// </summary>
    public sealed class ObraLioServiceMonitor : IAgentMonitor
    {
        public ObraLioServiceMonitor(ICrossHostContext crossHostContext)
        {
            Guard.AgainstNull(crossHostContext, nameof(crossHostContext));
            Agent = new AgentProxy(this);
        }

        public AgentProxy Agent { get; }

        public void BackupSessionStarted(BackupType type, string username) { }
        public void BackupSessionRunning(BackupType type, string username) { }
        public AfterCompleteActions BackupSessionCompleted(BackupType type, string username, string error) { return AfterCompleteActions.None; }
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
        public void DatabaseUploaded(string name) { }
        public void FileProcessed(string name, long size) { }
        public void DatabaseUnavailable(string dbName) { }
        public void NotifyBackupStateChanged(BackupStateCounters statistics) { }
        public void NotifyInstantSpeedChanged(long avgSpeedPerSecond) { }
        public void BackupQueuePaused() { }
        public void BackupQueueResumed() { }
    }
}
