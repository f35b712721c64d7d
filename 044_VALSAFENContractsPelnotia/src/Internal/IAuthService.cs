using VALSAFEN.Contracts.Pelnotia.DataContracts.Auth;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Shared;
using System.ServiceModel;

namespace VALSAFEN.Contracts.Pelnotia.Internal
{
    /// <summary>
    /// Internal authentication service contract.
    /// </summary>
    [ServiceContract]
    [EndpointIdentifier("Internal_AuthService")]
    public interface IAuthService
    {
        /// <summary>
        /// Validates username alongs with password or backup Encryption key
        /// 
        /// It returns valid authentication token if username + password(or EncKey) pair is valid.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [OperationContract]
        AuthenticateResult Authenticate(AuthenticateRequest request);

        /// <summary>
        /// Validates auth token
        /// </summary>
	    /// <param name="request"></param>
        /// <returns></returns>
        [OperationContract]
        AuthenticateResult GetAuthentication(GetAuthenticationRequest request);

        /// <summary>
        /// Validates auth token and checks, whether the user has rights for some resource
        /// </summary>
        [OperationContract]
        AuthorizationResult GetAuthorization(AuthorizationRequest request);

        /// <summary>
        /// Initiates sending of an access-confirmation PIN to either SMS or email of a user, that is identified by an auth token.
        /// </summary>
        [OperationContract]
        RequestPinResult RequestPin(RequestPinRequest request);
    }
}
