/*
 * VHD disk parameters: a disk type, a creator code and version, and a 16-byte unique id. ToString
 * lists the format, the disk type, the creator code and version, and the id as hex.
 */
using System;
using System.Linq;
using System.Text;

namespace Jalderia.Base.VirtualDisk
{
    [Serializable]
	public sealed class VhdVirtualDiskParams : VirtualDiskParams
	{
		/// <summary>
		/// The default is a dynamic disk with fixed creator values and no unique id supplied.
		/// </summary>
		public VhdVirtualDiskParams()
			: this(VhdDiskType.Dynamic, 0x77737620, 0x10000, null)
		{
		}

		public VhdVirtualDiskParams(VhdDiskType diskType, Int32 creatorCode, Int32 creatorVersion, byte[] uniqueId)
			: base(VirtualDiskFormat.VHD)
		{
			DiskType = diskType;
			CreatorCode = creatorCode;
			CreatorVersion = creatorVersion;
			// UniqueId is always a fresh 16-byte array. A given id is copied, so later changes to
			// the caller's array do not affect it; only its first 16 bytes are taken, and an id
			// shorter than 16 bytes makes Array.Copy throw.
			UniqueId = new byte[16];
			if (uniqueId != null)
				Array.Copy(uniqueId, UniqueId, 16);
		}

		public VhdDiskType DiskType { get; private set; }

		public Int32 CreatorCode { get; private set; }

		public Int32 CreatorVersion { get; private set; }

		public byte[] UniqueId { get; private set; }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("Format '{0}'. ", Format);
			sb.AppendFormat("DiskType '{0}'. ", DiskType);
			sb.AppendFormat("CreatorCode '{0}'. ", CreatorCode);
			sb.AppendFormat("CreatorVersion '{0}'. ", CreatorVersion);
			// Each byte becomes two uppercase hex digits, so the id prints as 32 characters.
			if (UniqueId != null)
				sb.AppendFormat("UniqueId '{0}'.", string.Join(string.Empty, Array.ConvertAll(UniqueId, b => b.ToString("X2"))));
			return sb.ToString();
		}
	}
}
