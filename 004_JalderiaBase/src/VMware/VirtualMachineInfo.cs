/*
 * Groups a virtual machine's name and file path with its config, runtime, guest and network
 * records and its list of disks, all as public serializable fields.
 */
using System;
using System.Collections.Generic;

namespace Jalderia.Base.VMware
{
	[Serializable]
	public class VirtualMachineInfo
	{
		public string vmName;
		public string vmFilePath;

		public VirtualMachineConfigInfo config;
		public VirtualMachineRuntimeInfo runtime;
		public VirtualMachineGuestInfo guest;
		public VirtualMachineNetworkInfo network;

		public IEnumerable<VirtualDiskInfo> disks;
	}
}
