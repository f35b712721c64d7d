/*
 * VMDK disk parameters holding a disk type, an adapter type and a hardware version, all fixed at
 * construction; the format tag is always VMDK.
 */
using System;

namespace Jalderia.Base.VirtualDisk
{
    [Serializable]
	public sealed class VmdkVirtualDiskParams : VirtualDiskParams
	{
		/// <summary>
		/// The default is a monolithic sparse disk on an IDE adapter with hardware version 0.
		/// </summary>
		public VmdkVirtualDiskParams()
			: this(VmdkDiskType.MonolithicSparse, VmdkAdapterType.Ide, 0)
		{
		}

		public VmdkVirtualDiskParams(VmdkDiskType diskType, VmdkAdapterType adapterType, Int32 hardwareVersion)
			: base(VirtualDiskFormat.VMDK)
		{
			DiskType = diskType;
			AdapterType = adapterType;
			HardwareVersion = hardwareVersion;
		}

		public VmdkDiskType DiskType { get; private set; }

		public VmdkAdapterType AdapterType { get; private set; }

		public Int32 HardwareVersion { get; private set; }
	}
}
