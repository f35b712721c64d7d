/*
 * Declares a one-operation WCF contract for sending an email built from a request object.
 */
namespace VALSAFEN.Contracts.Pelnotia.ServiceContracts
{
  using DataContracts.EmailRelay;

  using Shared;

  using System;
  using System.ServiceModel;

  [ServiceContract(Namespace = "dorbevex.com")]
  [EndpointIdentifier(
    "InternalEmailService",
    EndpointIdentifierAttribute.SerializerTypes.XmlSerializer
  )]
  public interface IInternalEmailService
  {
    /// <summary>
    /// The C# name says SendTemplateEmail but the Action says SendEmail, and the Action is what the
    /// message carries.
    /// </summary>
    [OperationContract(Action = "dorbevex.com/SendEmail")]
    SendEmailResult SendTemplateEmail(SendEmailRequest request);
  }
}
