#region using

using System;
using System.Collections.Generic;

#endregion

namespace Jalderia.ObjectModel.VirtualFramework
{
	/// <summary>
	/// Disk and volume ids are strings, and every volume call needs its owning disk id.
	/// </summary>
	public interface IDisks
	{
		IEnumerable<Disk> EnumDisks();
		Disk GetDisk( String diskId );

		IEnumerable<DiskVolume> EnumDiskVolumes( String diskId );
		DiskVolume GetDiskVolume( String diskId, String volumeId );
		/// <summary>
		/// mountPoint names where on the guest the volume becomes visible. Unmounting takes no
		/// mount point.
		/// </summary>
		void MountDiskVolume( String diskId, String volumeId, String mountPoint );
		void UnmountDiskVolume( String diskId, String volumeId );

		/// <summary>
		/// Creates the disk
		/// </summary>
		/// <param name="diskSizeKb">Disk Size Kb</param>
		/// <param name="provisioningType">Disk provisioning type</param>
		/// <param name="diskFilePath">Disk file path</param>
		/// <returns>Fully initialized disk object</returns>
		Disk CreateDisk( long diskSizeKb, DiskProvisioningType provisioningType, string diskFilePath );

		/// <summary>
		/// Creates the disk
		/// </summary>
		Disk CreateDisk( long diskSizeKb, DiskProvisioningType provisioningType );

		/// <summary>
		/// Creates the fat disk
		/// </summary>
		/// <param name="diskSizeKb">Disk Size Kb</param>
		/// <param name="diskFilePath">Disk file path</param>
		/// <returns>Fully initialized fat disk object</returns>
		Disk CreateDisk( long diskSizeKb, string diskFilePath );

		/// <summary>
		/// Creates the disk
		/// </summary>
		/// <param name="diskSizeKb">Disk Size Kb</param>
		/// <returns>Fully initialized fat disk object</returns>
		Disk CreateDisk( long diskSizeKb );

		/// <summary>
		/// With removeDiskFile false, the disk leaves the machine but its file may stay on storage.
		/// The one-argument overload leaves the choice to the implementation.
		/// </summary>
		void DeleteDisk( String diskId, bool removeDiskFile );
		void DeleteDisk( String diskId );
	}
}
