using System.ServiceModel;
using VALSAFEN.Contracts.Pelnotia.Entity;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.ClientMessaging
{
    /// <summary>
    /// Client Messaging service contract
    /// 
    /// </summary>
    [ServiceContract(Namespace = "dorbevex.com")]
    [EndpointIdentifier("WebAPI_ClientMessagingService", EndpointIdentifierAttribute.SerializerTypes.DataContract)]
    public interface IClientMessagingService
    {
        /// <summary>
        /// The get message.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        /// <returns>
        /// The <see cref="GetMessageResult"/>.
        /// </returns>
        [OperationContract]
        GetMessageResult GetMessage(GetMessageRequest request);

        /// <summary>
        /// Each operation takes one request object, so fields can be added later without changing
        /// the signature.
        /// </summary>
        [OperationContract]
        IsMessagingEnabledResult IsMessagingEnabled(IsMessagingEnabledRequest request);
        
        /// <summary>
        /// Results for this call use GetClientFooterDetailsResultEnum, which lists its members in a
        /// different order from GetBackupPolicyResult.
        /// </summary>
        [OperationContract]
        GetClientFooterDetailsResult GetClientFooterDetails(GetClientFooterDetailsRequest request);
    }
}
