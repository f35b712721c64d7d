/*
 * Declares the backup data contract for browsing, searching and recovering an account's backed-up
 * files, plus the enums its messages carry. Every operation has an explicit Action and uses
 * XmlSerializer, so out parameters travel as parts of the reply message rather than inside a
 * result object. Most calls take a user name, password and token, and many also take the caller's
 * IP. The three paged listing calls pass a sort field, sort direction, start index and page size,
 * and get back a page of items with a separate total count. The audit log enum sits in its own
 * namespace and is imported here.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.Contracts.BackupServer.FMS.RecoveryService;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.AuditLogs;


namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService
{
    [XmlSerializerFormat]
    [ServiceContract(Namespace = "vault-service.example", Name = "BackupDataService")]
    [EndpointIdentifier("FMS_BackupDataService", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IBackupDataService
    {
        /// <summary>
        /// Unlike its siblings it returns a ResultCode and hands back rows as plain strings with a
        /// separate error message; password and token come after the out parameters, so positional
        /// callers must follow this order rather than the one used elsewhere.
        /// </summary>
        [OperationContract(Action = "vault-service.example/GetRecoveryData")]
        ResultCode GetRecoveryData(
            long fileListID,
            long deltaID,
            string userName,
            int maxRowCount,
            out string[] recoveryData,
            out string errorMessage,
            string password,
            string token);

        /// <summary>
        /// Takes and returns single message objects, so fields can be added to the request or
        /// result types without changing this signature.
        /// </summary>
        [OperationContract(Action = "vault-service.example/GetReuploadFiles")]
        GetReuploadFilesResult GetReuploadFiles(GetReuploadFilesRequest request);

        [OperationContract(Action = "vault-service.example/GetAccountFolders")]
        MethodResult GetAccountFolders(
            string userName,
            string password,
            string systemName,
            string path,
            out FolderInfo[] folders,
            string token,
            string clientIp);

        /// <summary>
        /// The numeric suffix is part of the Action as well as the method name, and the Action is
        /// what the server matches, so it must stay in step with the server's operation.
        /// </summary>
        [OperationContract(Action = "vault-service.example/GetAccountSystems2")]
        MethodResult GetAccountSystems2(
            string userName,
            string password,
            out SystemInfo[] systems,
            string token,
            string clientIp);

        /// <summary>
        /// totalCount comes back as its own out value beside the items page, so the page and the
        /// count arrive in one reply.
        /// </summary>
        [OperationContract(Action = "vault-service.example/GetAccountFilesAndFolders2")]
        MethodResult GetAccountFilesAndFolders2(
            string userName,
            string password,
            string systemName,
            string path,
            SortField sortField,
            SortDirection sortDirection,
            int startIndex,
            int pageSize,
            out int totalCount,
            out FileInfo[] items,
            string token,
            string clientIp);

        [OperationContract(Action = "vault-service.example/SearchFiles2")]
        MethodResult SearchFiles2(
            string userName,
            string password,
            string systemName,
            string path,
            bool searchInSubfolders,
            string fileName,
            SortField sortField,
            SortDirection sortDirection,
            int startIndex,
            int pageSize,
            out int totalCount,
            out FileInfo[] items,
            string token,
            string clientIp);

        /// <summary>
        /// Size and date bounds are nullable, so either end of a range can be sent as null; sizes
        /// are given in kilobytes.
        /// </summary>
        [OperationContract(Action = "vault-service.example/SearchFilesEx")]
        MethodResult SearchFilesEx(
            string userName,
            string password,
            string systemName,
            string path,
            bool searchInSubfolders,
            string fileName,
            string fileTypes,
            long? fileSizeInKbFrom,
            long? fileSizeInKbTo,
            DateTime? backupDateFrom,
            DateTime? backupDateTo,
            SortField sortField,
            SortDirection sortDirection,
            int startIndex,
            int pageSize,
            out int totalCount,
            out FileInfo[] items,
            string token,
            string clientIp);

        /// <summary>
        /// fileID picks the file; GetVersionInfo below takes the same fileID together with a
        /// fileVersionID to read one version.
        /// </summary>
        [OperationContract(Action = "vault-service.example/GetFileVersions2")]
        MethodResult GetFileVersions2(
            string userName,
            string password,
            long fileID,
            out FileVersion[] fileVersions,
            string token,
            string clientIp);

        [OperationContract(Action = "vault-service.example/GetVersionInfo")]
        MethodResult GetVersionInfo(
            string userName,
            string password,
            long fileID,
            long fileVersionID,
            out FileInfo fileInfo,
            string token,
            string clientIp);

        /// <summary>
        /// This call and GetFolderSize take no clientIp, unlike the browsing and search calls
        /// above.
        /// </summary>
        [OperationContract(Action = "vault-service.example/GetAccountShares2")]
        MethodResult GetAccountShares2(
            string userName,
            string password,
            out ShareInfo[] shares,
            string token);

        [OperationContract(Action = "vault-service.example/GetFolderSize")]
        MethodResult GetFolderSize(
            string userName,
            string password,
            string systemName,
            string path,
            out long folderSizeInKB,
            out int fileCount,
            string token);

        [OperationContract(Action = "vault-service.example/GetAuditLogs")]
        AuditLogResponce GetAuditLogs(AuditLogRequest request);

        [OperationContract(Action = "vault-service.example/GetAccountUsedSpaceBySystem")]
        GetAccountUsedSpaceBySystemResult GetAccountUsedSpaceBySystem(
            GetAccountUsedSpaceBySystemRequest request);
    }

    /// <summary>
    /// Values are pinned 0 to 3 so casts to and from int stay stable; the serializers write the
    /// member name, so renaming a member changes what goes over the wire.
    /// </summary>
    [DataContract]
    public enum ResponceResultEnum
    {
        [EnumMember]
        Success = 0,

        [EnumMember]
        InvalidInputParameters = 1,

        [EnumMember]
        InvalidUserNameOrPassword = 2,

        [EnumMember]
        UnexpectedError = 3,
    }

    /// <summary>
    /// Ok is an alias holding the same value as Success, 0, so converting 0 to text may give either
    /// name, and a switch cannot list both as cases.
    /// </summary>
    [DataContract]
    public enum GetReuploadFilesResultEnum
    {
        [EnumMember]
        Success = 0,

        [EnumMember]
        InvalidInputParameters = 1,

        [EnumMember]
        InvalidUserNameOrPassword = 2,

        /// <summary>
        /// InvalidToken, declared next without a value, gets 3 + 1 = 4, so inserting a member
        /// between them would shift its number.
        /// </summary>
        [EnumMember]
        UnexpectedError = 3,

        // Members the client uses that have no name above; the server's numbers for them
        // are not known, so they follow on.
        [EnumMember]
        InvalidToken,

        // The client's names for members above (not on the wire).
        [System.Xml.Serialization.XmlIgnore] Ok = Success
    }

    /// <summary>
    /// Members take 0, 1 and 2 by position, so reordering or inserting changes their numeric
    /// values.
    /// </summary>
    [DataContract]
    public enum ReuploadFileStatus
    {
        [EnumMember]
        Uploaded,

        [EnumMember]
        NotUploaded,

        [EnumMember]
        Other
    }

    /// <summary>
    /// Carries no DataContract attribute; File is 0 and Folder is 1 by position.
    /// </summary>
    public enum FileItemType
    {
        File,
        Folder
    }

    /// <summary>
    /// FileName is an alias equal to Name, 0, so comparisons treat them as one value and a switch
    /// cannot hold both as cases.
    /// </summary>
    public enum SortField
    {
        Name = 0,
        Size = 1,
        BackupDate = 2,

        // The client's names for members above (not on the wire).
        [System.Xml.Serialization.XmlIgnore] FileName = Name
    }

    /// <summary>
    /// ASC equals Ascending, 0, which is also default(SortDirection), so an unset direction reads
    /// as ascending.
    /// </summary>
    public enum SortDirection
    {
        Ascending = 0,
        Descending = 1,

        // The client's names for members above (not on the wire).
        [System.Xml.Serialization.XmlIgnore] ASC = Ascending
    }
}

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.AuditLogs
{
    /// <summary>
    /// Members run 0 to 7 in declaration order, so a new action added anywhere but the end shifts
    /// the numbers after it.
    /// </summary>
    public enum AuditLogAction
    {
        OnlineRecovery,
        OnlineSharing,
        Recovery,
        DeleteFolder,
        DeleteFile,
        DeleteFileVersion,
        BrowseData,
        SearchData
    }
}
