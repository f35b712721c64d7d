/*
 * Long-backed kinds of vSphere inventory entity, with Undefined as zero.
 */
#region using


#endregion

namespace Jalderia.ObjectModel.VirtualFramework.Esx
{
	public enum VsphereEntityType: long
	{
		Undefined = 0,
		ResourcePool = 1,
		VmFolder = 2,
		Datacenter = 3,
		Datastore = 4,
		Host = 5
	}
}
