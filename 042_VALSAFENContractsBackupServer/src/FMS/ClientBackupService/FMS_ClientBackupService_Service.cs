/*
 * Declares the client backup contract for deleting folders and files, cleaning up storage and
 * restoring deleted-file metadata, together with the status enums its results use. Unlike the
 * other FMS contracts it carries no XmlSerializerFormat, so WCF's DataContractSerializer handles
 * its messages, and its endpoint identifier asks for the Full serializer type. Each operation
 * takes one request object and returns one result object.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using VALSAFEN.Contracts.Shared;


namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [ServiceContract(Namespace = "vault-service.example")]
    [EndpointIdentifier("FMS_ClientBackupService", EndpointIdentifierAttribute.SerializerTypes.Full)]
    public interface IClientBackupService
    {
        /// <summary>
        /// Without an explicit Action, WCF builds one from the contract namespace, the contract
        /// name and the operation name, the same pattern the explicit Actions below spell out.
        /// </summary>
        [OperationContract]
        BeginDeleteFoldersResult BeginDeleteFolders(BeginDeleteFoldersRequest beginDeleteFoldersRequest);

        [OperationContract]
        CheckDeleteFoldersResult CheckDeleteFolders(CheckDeleteFoldersRequest checkDeleteFoldersRequest);

        [OperationContract]
        BeginCancelDeleteFoldersResult BeginCancelDeleteFolders(BeginCancelDeleteFoldersRequest beginCancelDeleteFoldersRequest);

        [OperationContract(Action = "vault-service.example/IClientBackupService/GetFilesToDeleteOnPrivateStorage")]
        GetFilesToDeleteOnPrivateStorageResult GetFilesToDeleteOnPrivateStorage(GetFilesToDeleteOnPrivateStorageRequest request);

        [OperationContract(Action = "vault-service.example/IClientBackupService/ConfirmPrivateStorageFilesDeletion")]
        ConfirmPrivateStorageFileDeletionResult ConfirmPrivateStorageFilesDeletion(ConfirmPrivateStorageFileDeletionRequest request);

        [OperationContract(Action = "vault-service.example/IClientBackupService/DeleteFile")]
        DeleteFileResult DeleteFile(DeleteFileRequest request);

        [OperationContract(Action = "vault-service.example/IClientBackupService/ReplicateDeleteFiles")]
        ReplicateDeleteFilesResult ReplicateDeleteFiles(ReplicateDeleteFilesRequest request);

        [OperationContract(Action = "vault-service.example/IClientBackupService/DeleteFiles")]
        DeleteFilesResult DeleteFiles(DeleteFilesRequest request);

        [OperationContract(Action = "vault-service.example/IClientBackupService/QueueCleanupJob")]
        QueueCleanupJobResult QueueCleanupJob(QueueCleanupJobRequest request);

        [OperationContract(Action = "vault-service.example/IClientBackupService/GetCleanupQueue")]
        GetCleanupQueueResult GetCleanupQueue(
            GetCleanupQueueRequest request);

        /// <summary>
        /// The Action names RestoreMetadataDeletedFiles rather than this method's name, so the
        /// server sees that name whatever the method is called; the next operation likewise sends
        /// GetStateRestoreMetadataDeletedFiles.
        /// </summary>
        [OperationContract(Action = "vault-service.example/IClientBackupService/RestoreMetadataDeletedFiles")]
        RestoreDeletedFilesResult RestoreDeletedFiles(
            RestoreDeletedFilesResultRequest request);

        [OperationContract(Action = "vault-service.example/IClientBackupService/GetStateRestoreMetadataDeletedFiles")]
        CheckStateRestoreDeletedFilesResult CheckStateRestoreDeletedFiles(
            CheckStateRestoreDeletedFilesRequest request);
    }

    /// <summary>
    /// Members take 0 to 4 in order; Success and Error are aliases of 0 and 1, so converting those
    /// values to text may give either name, and a switch cannot list an alias beside its original.
    /// </summary>
    [DataContract]
    public enum CheckDeleteFolderResult
    {
        [EnumMember]
        DeleteFolderSuccess,

        [EnumMember]
        DeleteFolderUnexpectedError,

        [EnumMember]
        DeleteFolderCancelled,

        [EnumMember]
        DeleteFolderQueued,

        [EnumMember]
        DeleteFolderInProgress,

        // The client's names for members above (not on the wire).
        [System.Xml.Serialization.XmlIgnore] Success = DeleteFolderSuccess,
        [System.Xml.Serialization.XmlIgnore] Error = DeleteFolderUnexpectedError
    }

    /// <summary>
    /// Completed is 0, Failed 1, Processing 2 and RequestedToProcess 3 by position, so reordering
    /// changes the numbers.
    /// </summary>
    [DataContract]
    public enum RestoreMetadataDeletedFilesStatus
    {
        [EnumMember]
        Completed,

        [EnumMember]
        Failed,

        [EnumMember]
        Processing,

        [EnumMember]
        RequestedToProcess
    }

    /// <summary>
    /// Gives a message type one settable SoapCredentials property, so code can attach credentials
    /// to any implementing request without knowing its concrete type.
    /// </summary>
    public interface ISoapCredentials { SoapCredentials SoapCredentials { get; set; } }
}
