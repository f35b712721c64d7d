/*
 * Declares a one-operation WCF service contract that fetches appliance summaries: one request
 * object in, one result object out, with the endpoint tagged for XmlSerializer.
 */
namespace VALSAFEN.Contracts.Pelnotia.ServiceContracts
{
  using System.ServiceModel;

  using DataContracts.PelnotiaApi.ApplianceService.Requests;
  using DataContracts.PelnotiaApi.ApplianceService.Results;

  using Shared;

  [ServiceContract]
  [EndpointIdentifier("Internal_ApplianceService", EndpointIdentifierAttribute.SerializerTypes.XmlSerializer)]
  public interface IApplianceService
  {
    [OperationContract]
    GetAppliancesSummariesResult GetAppliancesSummaries(GetAppliancesSummariesRequest request);
  }
}
