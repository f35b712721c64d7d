/*
 * Response that lists the active devices as HubUserInfo entries.
 */
using System.Collections.Generic;

namespace VALSAFEN.Contracts.RemoteControl.Responses
{
	public class GetActiveDevicesResponse
	{
        public GetActiveDevicesResponse()
        {
            // Empty, not null, when no device is added.
            ActiveDevices = new List<HubUserInfo>();
        }
		public List<HubUserInfo> ActiveDevices { get; set; }
	}
}
