/*
 * Declares an XmlSerializer WCF contract for the user service with two request/result operations:
 * one checks whether a user name exists and the other creates an account.
 */
using VALSAFEN.Contracts.Shared;
using System;
using System.ServiceModel;

namespace VALSAFEN.Contracts.BackupServer.UMS.BackupUserService
{
    [XmlSerializerFormat]
    [ServiceContract(Namespace = "vault-service.example")]
    [EndpointIdentifier("UMS_BackupUserService", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IBackupUserService
    {
        [OperationContract(Action = "vault-service.example/IsUserNameFound")]
        IsUserNameFoundResult IsUserNameFound(
            IsUserNameFoundRequest request);

        [OperationContract(Action = "vault-service.example/CreateAccount")]
        CreateAccountResult CreateAccount(
            CreateAccountRequest request);
    }
}
