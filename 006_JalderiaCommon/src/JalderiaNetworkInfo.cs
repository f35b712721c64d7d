/*
 * Describes one network adapter by name, IP address, speed and MAC address.
 */
using System;
using System.Net;

namespace Jalderia.Common
{
	[Serializable]
	public struct JalderiaNetworkInfo 
	{
		public string		Name;
		public IPAddress	Ip;
		public ulong		Speed;
		public string		MACAddress;
	}
}
