/*
 * PVHD disk parameters holding a compression type, a compression level and a maximum part size,
 * all fixed at construction. The format tag is always PVHD.
 */
using System;

namespace Jalderia.Base.VirtualDisk
{
	[Serializable]
	public sealed class PvhdVirtualDiskParams : VirtualDiskParams
	{
		/// <summary>
		/// The default is LZ4 compression with level 0 and a maximum part size of 0.
		/// </summary>
		public PvhdVirtualDiskParams()
			: this(PvhdCompressionType.LZ4, 0, 0)
		{

		}

		public PvhdVirtualDiskParams(PvhdCompressionType compressionType, uint compressionLevel, ulong maxPartSize)
			: base(VirtualDiskFormat.PVHD)
		{
			this.CompressionType = compressionType;
			this.CompressionLevel = compressionLevel;
			this.MaxPartSize = maxPartSize;
		}

		public PvhdCompressionType CompressionType { get; private set; }

		public UInt32 CompressionLevel { get; private set; }

		public UInt64 MaxPartSize { get; private set; }
	}
}
