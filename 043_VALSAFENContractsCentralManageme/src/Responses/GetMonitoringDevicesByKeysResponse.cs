/*
 * Response holding the MonitoringDevice array for a by-keys lookup; the empty constructor leaves
 * MonitoringDevices null until it is assigned.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.CentralManagement.DataContracts;

namespace VALSAFEN.Contracts.CentralManagement.Responses
{
    [DataContract]
    public class GetMonitoringDevicesByKeysResponse
    {
        [DataMember] public MonitoringDevice[] MonitoringDevices { get; set; }
        public GetMonitoringDevicesByKeysResponse()
        {
            
        }
    }
}
