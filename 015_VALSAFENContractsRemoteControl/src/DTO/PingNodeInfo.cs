/*
 * Plain data pair of an application id and an endpoint identifier.
 */
using System;

namespace VALSAFEN.Contracts.RemoteControl.DTO
{
	public class PingNodeInfo
	{
		public string ApplicationId { get; set; }
		public string EndpointIdentifier { get; set; }
	}
}
