/*
 * Declares an XmlSerializer WCF contract with one operation that sends a user name, password and
 * token and receives a single string back.
 */
using VALSAFEN.Contracts.Shared;
using System;
using System.ServiceModel;

namespace VALSAFEN.Contracts.BackupServer.RDSS
{
    [XmlSerializerFormat]
    [ServiceContract]
    [EndpointIdentifier("RDSS_Process", EndpointIdentifierAttribute.SerializerTypes.Default)]
    public interface IProcess
    {
        [OperationContract(Action = "http://tempuri.org/getenckey")]
        string getenckey(
            string username,
            string password,
            string token);
    }
}
