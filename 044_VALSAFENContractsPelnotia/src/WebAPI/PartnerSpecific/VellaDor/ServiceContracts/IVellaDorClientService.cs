using System;
namespace VALSAFEN.Contracts.Pelnotia.WebAPI.PartnerSpecific.VellaDor.ServiceContracts
{
  using System;
  using System.ServiceModel;

  using Shared;

  using VALSAFEN.Contracts.Pelnotia.UserAccount;

  /// <summary>
  /// Contract name is set explicitly so the interface name can change without changing the WSDL.
  /// </summary>
  [ServiceContract(Namespace = "dorbevex.com", Name = "VellaDorClientService")]
  [XmlSerializerFormat]
  [EndpointIdentifier(
    "WebAPI_PartnerSpecific_VellaDorClientService",
    EndpointIdentifierAttribute.SerializerTypes.XmlSerializer
  )]
  public interface IVellaDorClientService
  {
    /// <summary>
    /// Same Action as IClientService.CreateAccount, told apart by endpoint. vellaDorProviderId is
    /// optional and defaults to null.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/CreateAccount")]
    CreateAccountResult CreateAccount(CreateAccountRequest request, string vellaDorUserGUID, int? vellaDorProviderId = default(int?));
  }
}
