/*
 * Serializable power and connection state strings plus a flag for whether consolidation is needed.
 */
namespace Jalderia.Base.VMware
{
	[System.Serializable]
	public class VirtualMachineRuntimeInfo
	{
		public string powerState;
		public string connectionState;
		public bool consolidationNeeded;
	}
}
