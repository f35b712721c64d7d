/*
 * Serializable base for per-format disk parameters; each subclass passes its fixed
 * VirtualDiskFormat to this constructor.
 */
using System;

namespace Jalderia.Base.VirtualDisk
{
	[Serializable]
	public abstract class VirtualDiskParams
	{
		public VirtualDiskParams(VirtualDiskFormat format)
		{
			Format = format;
		}

		public VirtualDiskFormat Format { get; private set; }
	}
}
