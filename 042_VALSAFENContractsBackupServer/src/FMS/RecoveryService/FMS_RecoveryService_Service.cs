/*
 * Declares the recovery contract for fetching download URLs for files, versions and folders,
 * creating and reading shares, and creating recovery requests that are later looked up by ID. The
 * direct recover and share calls hand back a fileUrl in the same reply, while the
 * Add...RecoveryRequest calls return a requestId, which GetRequestRecoveryStatus takes to report a
 * RecoveryRequestStatus and a fileUrl. GetRecoveryRequests lists a user's file and folder
 * requests. The enums below carry no DataContract, so XmlSerializer writes them by member name.
 */
using System;
using System.ServiceModel;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.RecoveryService
{
    [XmlSerializerFormat]
    [ServiceContract(Namespace = "vault-service.example")]
    [EndpointIdentifier("FMS_RecoveryService", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IRecoveryService
    {
        /// <summary>
        /// A version is named by fileDetailsID together with fileListID and deltaID;
        /// RecoverLatestVersion below drops the last two and takes only fileDetailsID.
        /// </summary>
        [OperationContract(Action = "vault-service.example/RecoverFile")]
        MethodResult RecoverFile(
            string userName,
            string password,
            long fileDetailsID,
            long fileListID,
            long deltaID,
            string clientIp,
            out string fileUrl,
            string token);

        [OperationContract(Action = "vault-service.example/RecoverLatestVersion")]
        MethodResult RecoverLatestVersion(
            string userName,
            string password,
            long fileDetailsID,
            string clientIp,
            out string fileUrl,
            string token);

        [OperationContract(Action = "vault-service.example/RecoverFolder")]
        MethodResult RecoverFolder(
            string userName,
            string password,
            string systemName,
            string path,
            string clientIp,
            out string fileUrl,
            string token);

        /// <summary>
        /// Returns the new share's ID along with a file name and a URL; that shareID is the value
        /// DeleteShare and GetShareInfo take.
        /// </summary>
        [OperationContract(Action = "vault-service.example/ShareFile3")]
        MethodResult ShareFile3(
            string userName,
            string password,
            long fileDetailsID,
            long fileListID,
            long deltaID,
            CreateShareParams createShareParams,
            string clientIp,
            out int shareID,
            out string clientFileName,
            out string fileUrl,
            string token);

        [OperationContract(Action = "vault-service.example/ShareFolder3")]
        MethodResult ShareFolder3(
            string userName,
            string password,
            string systemName,
            string path,
            CreateShareParams createShareParams,
            string clientIp,
            out int shareID,
            out string fileName,
            out string fileUrl,
            string token);

        [OperationContract(Action = "vault-service.example/DeleteShare")]
        MethodResult DeleteShare(
                 string userName,
                 string password,
                 int shareID,
                 string token);
        [OperationContract(Action = "vault-service.example/GetShareInfo")]
        MethodResult GetShareInfo(
            string userName,
            int shareID,
            out ShareInfo shareInfo,
            out string fileUrl);

        /// <summary>
        /// In the Add...RecoveryRequest calls the token comes second and there is no password,
        /// unlike RecoverFile; both are strings, so mixing up the argument order still compiles but
        /// puts the values in the wrong message parts.
        /// </summary>
        [OperationContract(Action = "vault-service.example/AddFileRecoveryRequest")]
        MethodResult AddFileRecoveryRequest(
            string userName,
            string token,
            long fileID,
            long fileDetailsID,
            long fileListID,
            long deltaID,
            string clientIp,
            out string requestId);

        [OperationContract(Action = "vault-service.example/AddLastVersionFileRecoveryRequest")]
        MethodResult AddLastVersionFileRecoveryRequest(
            string userName,
            string token,
            long fileDetailsID,
            string clientIp,
            out string requestId);

        [OperationContract(Action = "vault-service.example/AddFolderRecoveryRequest")]
        MethodResult AddFolderRecoveryRequest(
             string userName,
             string token,
             string systemName,
             string path,
             string clientIp,
             out string requestId);

        [OperationContract(Action = "vault-service.example/GetRequestRecoveryStatus")]
        MethodResult GetRequestRecoveryStatus(
            string userName,
            string token,
            string requestId,
            out RecoveryRequestStatus requestStatus,
            out string fileUrl);

        [OperationContract(Action = "vault-service.example/GetRecoveryRequests")]
        MethodResult GetRecoveryRequests(
            string userName,
            string token,
            out FileRecoveryRequestInfo[] files,
            out FolderRecoveryRequestInfo[] folders);

    }

    /// <summary>
    /// ShareType and ShareeType start at 1, so default(ShareType) is 0, which names no member and
    /// prints as "0", and XmlSerializer refuses to write a value that matches no member.
    /// </summary>
    public enum ShareType
    {
        File = 1,
        Folder = 2
    }

    public enum ShareeType
    {
        VALSAFENSharee = 1,
        NonVALSAFENSharee = 2
    }

    /// <summary>
    /// Values run from Starting, 0, to FailedDueToUserIsNotRegular, 4, by position; there are two
    /// failure states, so a failure check must test both Failed and FailedDueToUserIsNotRegular.
    /// </summary>
    public enum RecoveryRequestStatus
    {
        Starting,
        Performing,
        Performed,
        Failed,
        FailedDueToUserIsNotRegular
    }
}
