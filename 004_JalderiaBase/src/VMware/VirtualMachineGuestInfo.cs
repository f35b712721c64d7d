/*
 * Serializable guest details of a virtual machine: family, full name and state strings, a
 * readiness flag and tools status strings.
 */
namespace Jalderia.Base.VMware
{
	[System.Serializable]
	public class VirtualMachineGuestInfo
	{
		public string guestFamily;
		public string guestFullName;
		public string guestState;
		public bool guestOperationsReady;
		public string toolsRunningStatus;
		public string toolsVersionStatus;
	}
}
