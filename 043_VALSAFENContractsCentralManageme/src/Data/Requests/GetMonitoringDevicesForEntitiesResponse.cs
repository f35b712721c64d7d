/*
 * Response with the matching MonitoringDevice array and a TotalRecords count kept apart from the
 * array's own length.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.CentralManagement.DataContracts;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class GetMonitoringDevicesForEntitiesResponse
    {
        [DataMember]
        public MonitoringDevice[] MonitoringDevices { get; set; }
        
        [DataMember]
        public int TotalRecords { get; set; }
    }
}
