/*
 * Holds a list of MAC addresses and a map from string keys to lists of IP addresses.
 */
using System;
using System.Collections.Generic;

namespace Jalderia.Base.VMware
{
	[Serializable]
	public class VirtualMachineNetworkInfo
	{
		public IEnumerable<string> macAddresses;
		public IDictionary<string, IEnumerable<string>> ipAddresses;
	}
}
