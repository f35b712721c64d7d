/*
 * VHDX disk parameters holding one Guid, Page83Data, which defaults to Guid.Empty. ToString prints
 * the format and that Guid.
 */
using System;
using System.Text;

namespace Jalderia.Base.VirtualDisk
{
	[Serializable]
	public sealed class VhdxVirtualDiskParams : VirtualDiskParams
	{
		public VhdxVirtualDiskParams()
			: this(Guid.Empty)
		{
		}

		public VhdxVirtualDiskParams(Guid page83Data)
			: base(VirtualDiskFormat.VHDX)
		{
			Page83Data = page83Data;
		}

		public Guid Page83Data { get; private set; }

		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.AppendFormat("Format '{0}'. ", Format);
			sb.AppendFormat("Page83Data '{0}'. ", Page83Data);
			return sb.ToString();
		}
	}
}
