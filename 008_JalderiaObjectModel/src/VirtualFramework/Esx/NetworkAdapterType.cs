/*
 * Network adapter models that can be chosen for an ESX machine.
 */
#region using


#endregion

namespace Jalderia.ObjectModel.VirtualFramework.Esx
{
	public enum NetworkAdapterType
	{
		E1000,
		E1000E,
		Vmxnet3
	}
}
