/*
 * Power states of a virtual machine; Undefined is zero, so it is the default value of the enum.
 */
namespace Jalderia.Sdk.Directory.Esx
{
	public enum VirtualMachinePowerState
	{
		Undefined,
		PoweredOff,
		PoweredOn,
		Suspended,
	}
}
