#region using

using System;

#endregion

namespace Jalderia.ObjectModel.Physical.Recovery
{
	/// <summary>
	/// recovery funcion types available
	/// </summary>
	public enum RecoveryCommandType
	{
		/// <summary>
		/// Members carry no explicit values, so each takes its declaration position from zero;
		/// reordering or inserting members changes the numbers that are sent or stored.
		/// </summary>
		CopyLayoutMetadata,
		CopyWholeLayout,
		CreatePartition,
		CopyData,
		InformIncorrectTarget,
		InformUnmappedSource,
		CreateLayout,
		ImportLdmGroup,
		RemoveLayout,
	}

	/// <summary>
	/// recovery flags available
	/// </summary>
	[Flags]
	public enum RecoveryFlags
	{
		/// <summary>
		/// empty value
		/// </summary>
		None			= 0x00,
		/// <summary>
		/// resize partitions allowed
		/// </summary>
		AllowChangeLayout = 0x01,
		/// <summary>
		/// resize must not be proportional
		/// </summary>
		ProportionalResizeProhibited = 0x02,
		/// <summary>
		/// preserve free space for the partition
		/// </summary>
		PreserveFreeSpace = 0x04,
		/// <summary>
		/// Windows FAT32 limitations are not taken to the account
		/// </summary>
		IgnoreFat32WindowsLimitations = 0x08,
		/// <summary>
		/// backup server is on the target computer
		/// </summary>
		BackupServerOnTargerComputer = 0x10,
		/// <summary>
		/// if restore operation needs partition resize, resizes on unallocated space and moves data
		/// </summary>
		RestoreOnUnallocated = 0x20,
		/// <summary>
		/// the target computer active os is running
		/// </summary>
		ActiveSystemOnTargetComputer = 0x40,
	}

	/// <summary>
	/// Flags, so a disk can report several mismatches at once, for example 0x02 | 0x08 = 0x0A for a
	/// smaller disk with a different sector size. Normal is zero and is only the absence of every
	/// other bit.
	/// </summary>
	[Flags]
	public enum TargetDiskState
	{
		Normal               = 0x00, // full match
		HasDifferentLayout   = 0x01, // disk has different layout type
		SmallerThanSource    = 0x02, // Disk sizes are small.
		Empty                = 0x04, // Disk is empty.
		DifferentSectorSize  = 0x08, // sector sizes mismatch
	}
}
