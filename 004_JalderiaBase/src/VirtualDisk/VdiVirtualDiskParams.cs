/*
 * VDI disk parameters with no settings beyond the VDI format tag.
 */
using System;

namespace Jalderia.Base.VirtualDisk
{
	[Serializable]
	public sealed class VdiVirtualDiskParams : VirtualDiskParams
	{
		public VdiVirtualDiskParams()
			: base(VirtualDiskFormat.VDI)
		{

		}
	}
}
