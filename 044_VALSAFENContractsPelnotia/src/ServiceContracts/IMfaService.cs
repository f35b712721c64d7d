/*
 * Declares a WCF contract that sends a PIN, checks and grants an account's authorization on a
 * device, and de-authorizes an account.
 */
namespace VALSAFEN.Contracts.Pelnotia.ServiceContracts
{
  using System.ServiceModel;

  using DataContracts.Mfa;

  using Shared;

  [ServiceContract]
  [EndpointIdentifier("Internal_MfaService", EndpointIdentifierAttribute.SerializerTypes.XmlSerializer)]
  public interface IMfaService
  {
    /// <summary>
    /// Each operation declares MfaFault as a typed fault, so clients can catch failures as
    /// FaultException&lt;MfaFault&gt;.
    /// </summary>
    [OperationContract]
    [FaultContract(typeof (MfaFault))]
    void SendPin(SendPinRequest request);

    [OperationContract]
    [FaultContract(typeof (MfaFault))]
    bool IsAccountAuthorizedOnDevice(IsAccountAuthorizedRequest request);

    [OperationContract]
    [FaultContract(typeof (MfaFault))]
    void AuthorizeAccountOnDevice(AuthorizeAccountRequest request);

    [OperationContract]
    [FaultContract(typeof (MfaFault))]
    void DeAuthorizeAccount(DeAuthorizeAccountRequest request);
  }
}
