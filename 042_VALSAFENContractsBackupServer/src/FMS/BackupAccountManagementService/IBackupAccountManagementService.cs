/*
 * Declares a WCF contract, serialized with XmlSerializer, whose one operation asks the server
 * whether an account is empty.
 */
using System;
using System.ServiceModel;
using VALSAFEN.Contracts.Shared;


namespace VALSAFEN.Contracts.BackupServer.FMS.BackupAccountManagementService
{
    [XmlSerializerFormat]
    [ServiceContract(Namespace = "vault-service.example")]
    [EndpointIdentifier("FMS_BackupAccountManagementService", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IBackupAccountManagementService
    {
        /// <summary>
        /// The explicit Action is what the server dispatches on, so renaming the method leaves the
        /// wire unchanged.
        /// </summary>
        [OperationContract(Action = "vault-service.example/IsAccountEmpty")]
        IsAccountEmptyResult IsAccountEmpty(
            IsAccountEmptyRequest request);
    }
}
