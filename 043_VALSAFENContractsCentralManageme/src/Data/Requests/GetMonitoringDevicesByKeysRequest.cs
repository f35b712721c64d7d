/*
 * Request for monitoring devices looked up by MonitoringDeviceKey, where each key combines entity
 * id, account name, system name and account type.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.CentralManagement.DataContracts;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class GetMonitoringDevicesByKeysRequest
    {
        [DataMember]
        public MonitoringDeviceKey[] MonitoringDeviceKeys { get; set; }
        [DataMember]
        public string AuthenticationToken { get; set; }
        [DataMember]
        public string CultureName { get; set; }
    }
}
