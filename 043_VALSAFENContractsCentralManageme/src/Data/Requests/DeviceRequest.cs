/*
 * Abstract base holding the token, account name, system name and account type; MuteDeviceRequest
 * and UnmuteDeviceRequest inherit these members through the data contract.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.CentralManagement.DataContracts;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public abstract class DeviceRequest
    {
        [DataMember]
        public string AuthenticationToken { get; set; }
        [DataMember]
        public string AccountName { get; set; }
        [DataMember]
        public string SystemName { get; set; }
        [DataMember]
        public AccountType AccountType { get; set; }
    }
}
