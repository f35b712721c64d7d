/*
 * Declares a WCF contract whose single operation sends an activation request and returns the
 * license-key response.
 */
using System.ServiceModel;

using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.HpIntegrationService;

using VALSAFEN.Contracts.Shared;



namespace VALSAFEN.Contracts.Pelnotia.ServiceContracts

{
    /// <summary>
    /// Names the endpoint and selects the ProtoBufWithWcf serializer type.
    /// </summary>
    [EndpointIdentifier("Internal_HpIntegrationService", EndpointIdentifierAttribute.SerializerTypes.ProtoBufWithWcf)]

    [ServiceContract]

    public interface IHpIntegrationService

    {

        [OperationContract]

        AccountActivationResponse SendAccountActivationRequest(AccountActivationRequest request);

    }
}
