/*
 * DeviceRequest that adds the EntityId of the device to mute.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class MuteDeviceRequest:DeviceRequest
    {
        [DataMember]
        public int EntityId { get; set; }
    }
}
