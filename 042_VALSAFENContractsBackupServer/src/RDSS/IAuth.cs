/*
 * Declares an XmlSerializer WCF contract with two operations: one checks a user name, password and
 * token and returns a bool, the other takes a user name and a version and returns a string.
 */
using VALSAFEN.Contracts.Shared;
using System.ServiceModel;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [XmlSerializerFormat]
    [ServiceContract]
    [EndpointIdentifier("RDSS_Auth", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IAuth
    {
        [OperationContract(Action = "http://tempuri.org/Authenticate")]
        bool Authenticate(string username, string password, string token);

        [OperationContract(Action = "http://tempuri.org/CheckValidity")]
        string CheckValidity(string username, string version);
    }
}
