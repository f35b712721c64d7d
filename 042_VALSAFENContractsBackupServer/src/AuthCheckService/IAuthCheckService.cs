/*
 * Declares a WCF contract whose one operation turns an authorization request into an authorization
 * result, under the BS_AuthCheckService endpoint identifier.
 */
using VALSAFEN.Contracts.Pelnotia.DataContracts.Auth;
using VALSAFEN.Contracts.Shared;
using System.ServiceModel;

namespace VALSAFEN.Contracts.BackupServer.AuthCheckService
{
    [ServiceContract]
    [EndpointIdentifier("BS_AuthCheckService", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IAuthCheckService
    {
        [OperationContract]
        AuthorizationResult GetAuthorization(
            AuthorizationRequest request);
    }
}
