using System;
using System.ServiceModel;

namespace DorbeVex.ObraLio.Contracts
{
    /// <summary>
    /// Implemented by the monitor and invoked by the agent over the session opened through IAgent.
    /// </summary>
    [ServiceContract]
    public interface IAgentMonitor
    {
        [OperationContract(IsOneWay = true)]
        void BackupSessionStarted(BackupType type, string username);

        [OperationContract(IsOneWay = true)]
        void BackupSessionRunning(BackupType type, string username);

        /// <summary>
        /// Request-reply: the agent waits for the monitor's AfterCompleteActions answer, for at
        /// most the 60-second SendTimeout, before finishing the session.
        /// </summary>
        [OperationContract]
        AfterCompleteActions BackupSessionCompleted(BackupType type, string username, string error);

        [OperationContract(IsOneWay = true)]
        void FileStarted(string file, long fileSize, FileStatus fileStatus);

        [OperationContract(IsOneWay = true)]
        void BytesProcessed(long chunkSize);

        [OperationContract(IsOneWay = true)]
        void BytesUploaded(long chunkSize);

        [OperationContract(IsOneWay = true)]
        void Uploaded(string filePath, long fileSize);

        [OperationContract(IsOneWay = true)]
        void FileFailed(string filePath, long fileSize);

        /// <summary>
        /// The FileStatus type used in FileStarted still resolves to the enum, because type lookup
        /// ignores this method of the same name.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void FileStatus(string file, FileStatus status);

        [OperationContract(IsOneWay = true)]
        void UnchangedFiles(long filesCount, long filesSize);

        /// <summary>
        /// Also request-reply, so the agent blocks until the monitor has accepted the summary.
        /// </summary>
        [OperationContract()]
        void SetBackupSummary(BackupSummary summary);

        /// <summary>
        /// Short messages about errors, warnings or any other
        /// information of notable kind to be displayed
        /// to the application subscribers as notifications
        /// </summary>
        /// <param name="messageType">Type of the notification</param>
        /// <param name="message">Message to be displayed</param>
        [OperationContract(IsOneWay = true)]
        void Notify(MessageType messageType, string message);
        
        [OperationContract(IsOneWay = true)]
        void StatusChanged(AgentStatus status);

        /// <summary>
        /// Ping and NotifyBackupStateChanged carry the same BackupStateCounters type.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Ping(BackupStateCounters statistics);

        /// <summary>
        /// Inform monitor that a file failed to upload.
        /// </summary>
        /// <param name="size">Size of the failed upload</param>
        [OperationContract(IsOneWay = true)]
        void UploadedFileFailed(long size);

        /// <summary>
        /// Sets the number of bytes the given upload step is going to process.
        /// </summary>
        /// <param name="size">Size of upload step</param>
        [OperationContract(IsOneWay = true)]
        void SetBytesToProcess(long size);

        /// <summary>
        /// Marks a database as uploaded
        /// </summary>
        /// <param name="name">Name of the database that is uploaded</param>
        [OperationContract(IsOneWay = true)]
        void DatabaseUploaded(string name);

        /// <summary>
        /// Marks a file as processed without upload or when the file size is unknown.
        /// </summary>
        /// <param name="name">Name of the file file that is processed</param>
        /// <param name="size">Size of the processed file</param>
        [OperationContract(IsOneWay = true)]
        void FileProcessed(string name, long size);

        /// <summary>
        /// Marks a database as unavailable for upload
        /// </summary>
        /// <param name="dbName">Name of the database that is unavailable</param>
        [OperationContract(IsOneWay = true)]
        void DatabaseUnavailable(string dbName);

        /// <summary>
        /// Sends backup statistics to report the progress made and other relevant data
        /// </summary>
        /// <param name="statistics">Current statistics of the backup</param>
        [OperationContract(IsOneWay = true)]
        void NotifyBackupStateChanged(BackupStateCounters statistics);

        /// <summary>
        /// Takes a rate, not a byte count, unlike BytesProcessed and BytesUploaded.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void NotifyInstantSpeedChanged(long avgSpeedPerSecond);

        [OperationContract(IsOneWay = true)]
        void BackupQueuePaused();

        [OperationContract(IsOneWay = true)]
        void BackupQueueResumed();
    }
}
