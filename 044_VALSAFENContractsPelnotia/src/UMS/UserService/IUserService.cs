/*
 * Declares a WCF contract, formatted with XmlSerializer, with one operation that encrypts a string
 * and one that decrypts it.
 */
namespace VALSAFEN.Contracts.Pelnotia.UMS.UserService
{
  using System;
  using System.ServiceModel;

  using Shared;

  [ServiceContract(
    Namespace = "http://www.backupvault.example/UMS/UserService"
  )]
  [XmlSerializerFormat]
  [EndpointIdentifier("UMS_UserService", EndpointIdentifierAttribute.SerializerTypes.XmlSerializer)]
  public interface IUserService
  {
    /// <summary>
    /// The parameter name SourceString becomes the XML element name, so renaming it changes the
    /// message format.
    /// </summary>
    [OperationContract(Action = "http://www.backupvault.example/UMS/UserService/EncryptString")]
    string EncryptString(string SourceString);

    [OperationContract(Action = "http://www.backupvault.example/UMS/UserService/DecryptString")]
    string DecryptString(string SourceString);
  }
}
