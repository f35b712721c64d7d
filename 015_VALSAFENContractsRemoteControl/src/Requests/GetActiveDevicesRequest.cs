/*
 * Request for the active devices that match a list of device keys.
 */
using System.Collections.Generic;
using VALSAFEN.Contracts.RemoteControl.DTO;

namespace VALSAFEN.Contracts.RemoteControl.Requests
{
	public class GetActiveDevicesRequest
	{
        public GetActiveDevicesRequest()
        {
            // Starts with an empty list so that keys can be added at once, though the setter can
            // still replace it with null.
            DeviceKeys = new List<DeviceKey>();
        }

        public List<DeviceKey> DeviceKeys { get; set; }
	}
}
