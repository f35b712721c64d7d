/*
 * Adds no members and carries only the DeviceRequest fields.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Data.Requests
{
    [DataContract]
    public class UnmuteDeviceRequest:DeviceRequest
    {
    }
}
