/*
 * Extends IDisks so a disk's DiskMode can be read and set by disk id.
 */
#region using

using System;

#endregion

namespace Jalderia.ObjectModel.VirtualFramework.Esx
{
	public interface IEsxDisks : IDisks
	{
		DiskMode GetDiskMode( String diskId );
		void SetDiskMode( String diskId, DiskMode diskMode );
	}
}
