/*
 * Connection states of a virtual machine; Undefined is zero, so it is the default value of the
 * enum.
 */
namespace Jalderia.Sdk.Directory.Esx
{
	public enum VirtualMachineConnectionState
	{
		Undefined,
		Connected,
		Disconnected,
		Inaccessible,
		Invalid,
		Orphaned
	}
}
