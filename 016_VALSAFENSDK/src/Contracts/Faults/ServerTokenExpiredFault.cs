/*
 * Fault detail contracts for a busy service, an inactive account, invalid data and bad
 * credentials; only InvalidContractData carries a Message.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Faults
{
    [DataContract]
    public class ServiceIsBusy
    {
    }
    [DataContract]
    public class AccountNotActive
    {
    }

    [DataContract]
    public class InvalidContractData
    {
        [DataMember]
        public string Message { get; set; }
    }

    [DataContract]
    public class InvalidUsernameOrPassword
    {
    }
}
