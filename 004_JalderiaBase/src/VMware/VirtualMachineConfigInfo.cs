/*
 * Serializable virtual machine configuration: guest OS id, BIOS and instance UUIDs, firmware, a
 * fault tolerance role, version, memory and CPU count.
 */
namespace Jalderia.Base.VMware
{
	[System.Serializable]
	public class VirtualMachineConfigInfo
	{
		public string guestOsId;
		public string biosUuid;
		public string instanceUuid;
		public string firmware;
		public int faultToleranceRole;
		public string version;
		public int memoryCapacity;
		public int cpuCount;
	}
}
