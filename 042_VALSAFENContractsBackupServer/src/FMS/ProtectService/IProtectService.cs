/*
 * Declares an XmlSerializer WCF contract whose one operation sends a package path and its byte
 * count, with the user's credentials and token, to the server and gets a ResultCode back.
 */
using System;
using System.ServiceModel;
using VALSAFEN.Contracts.Shared;


namespace VALSAFEN.Contracts.BackupServer.FMS.ProtectService
{
    [XmlSerializerFormat]
    [ServiceContract(Namespace = "vault-service.example")]
    [EndpointIdentifier("FMS_ProtectService", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IProtectService
    {
        [OperationContract(Action = "vault-service.example/PreparePackagedFilesForProtection")]
        ResultCode PreparePackagedFilesForProtection(
            string userName,
            string password,
            string packagePath,
            long packageByteCount,
            string token);
    }
}
