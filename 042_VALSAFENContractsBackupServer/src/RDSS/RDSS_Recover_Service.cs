/*
 * Declares three XmlSerializer contracts for recovery storage: IRecover pages through deleted
 * files and returns deleted-list data, while IUtilities and IUtilitiesService both delete files in
 * bulk and fetch metadata for files to recover. The two utilities contracts share a namespace and
 * send the same Action strings, but they have separate endpoint identifiers and differ in shape:
 * IUtilities takes an ArrayOfString, returns errorMessage as out and adds an asynchronous
 * Begin/End pair, while IUtilitiesService takes string[] and passes errorMessage by ref.
 */
using VALSAFEN.Contracts.Shared;
using System.ServiceModel;
using System;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [XmlSerializerFormat]
    [ServiceContract]
    [EndpointIdentifier("RDSS_Recover", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IRecover
    {
        [OperationContract(Action = "http://tempuri.org/GetMaxDeletedFileId")]
        GetMaxDeletedFileIdResult GetMaxDeletedFileId(GetMaxDeletedFileIdRequest request);

        [OperationContract(Action = "http://tempuri.org/GetDeletedListPaged")]
        GetDeletedListPagedResult GetDeletedListPaged(GetDeletedListPagedRequest request);

        [OperationContract(Action = "http://tempuri.org/GetDeletedFilesListPaged")]
        GetDeletedFilesListPagedResult GetDeletedFilesListPaged(GetDeletedFilesListPagedRequest request);

        /// <summary>
        /// Reports success as a bool, with rows, an error description and a trace in out
        /// parameters; password and token come last, after the outs, so positional callers must
        /// keep this order.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/GetDeletedList2")]
        bool GetDeletedList2(
            long argLngId,
            string argStrUsernme,
            out string[] arrStrDeletedListData,
            out string argOutStrErrorDesc,
            out string argOutStrTrace,
            string password,
            string token);
    }

    [XmlSerializerFormat]
    [ServiceContract(Namespace = "http://www.vault-service.example/v2webservices/")]
    [EndpointIdentifier("RDSS_Utilities_Async", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IUtilities
    {
        [OperationContract(Action = "http://www.vault-service.example/v2webservices/DeleteFilesInBulk")]
        bool DeleteFilesInBulk(string[] vbkpk, string uname, string password, string token, string clientIp);

        [OperationContract(Action = "http://www.vault-service.example/v2webservices/getMetaDataAboutFilesToRecover")]
        Recovery[] getMetaDataAboutFilesToRecover(
            ArrayOfString strarrInp,
            string timeofrecovery,
            string uname,
            string password,
            out string errorMessage,
            string token,
            bool useReplicaData,
            bool useDirectDownloadUrl);
        
        /// <summary>
        /// WCF pairs this Begin method with EndgetMetaDataAboutFilesToRecover by name; stripping
        /// "Begin" gives the synchronous method's name and the Action is identical, so both map to
        /// one operation, with the out errorMessage moving to End.
        /// </summary>
        [OperationContract(Action = "http://www.vault-service.example/v2webservices/getMetaDataAboutFilesToRecover", AsyncPattern = true)]
        IAsyncResult BegingetMetaDataAboutFilesToRecover(
            ArrayOfString strarrInp,
            string timeofrecovery,
            string uname,
            string password,
            string token,
            bool useReplicaData,
            bool useDirectDownloadUrl,
            AsyncCallback callback,
            object asyncState);
        /// <summary>
        /// Has no OperationContract of its own, because WCF finds it through its Begin partner; its
        /// out parameter comes before the IAsyncResult, which must be last.
        /// </summary>
        Recovery[] EndgetMetaDataAboutFilesToRecover(out string errorMessage, IAsyncResult asyncResult);

        [OperationContract(Action = "http://www.vault-service.example/v2webservices/GetMetaDataAboutFilesToRecoverByFileName")]
        Recovery[] GetMetaDataAboutFilesToRecoverByFileName(
            GetMetaDataAboutFilesToRecoverByFileNameRequest request);

    }

    [XmlSerializerFormat]
    [ServiceContract(Namespace = "http://www.vault-service.example/v2webservices/")]
    [EndpointIdentifier("RDSS_Utilities", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IUtilitiesService
    {
        /// <summary>
        /// errorMessage is ref here, so the caller's value is sent with the request as well as
        /// returned, unlike the out parameter in IUtilities.
        /// </summary>
        [OperationContract(Action = "http://www.vault-service.example/v2webservices/getMetaDataAboutFilesToRecover")]
        Recovery[] getMetaDataAboutFilesToRecover(
            string[] strarrInp,
            string timeofrecovery,
            string uname,
            string password,
            ref string errorMessage,
            string token,
            bool useReplicaData,
            bool useDirectDownloadUrl);

        [OperationContract(Action = "http://www.vault-service.example/v2webservices/DeleteFilesInBulk")]
        bool DeleteFilesInBulk(string[] vbkpk, string uname, string password, string token, string clientIp);

        [OperationContract(Action = "http://www.vault-service.example/v2webservices/GetMetaDataAboutFilesToRecoverByFileName")]
        Recovery[] GetMetaDataAboutFilesToRecoverByFileName(
            GetMetaDataAboutFilesToRecoverByFileNameRequest request);


    }
}
