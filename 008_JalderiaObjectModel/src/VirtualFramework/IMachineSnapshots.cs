#region using

using System;
using System.Collections.Generic;
using System.Net.Security;

using Jalderia.Common;
using Jalderia.Common.Security;

#endregion

namespace Jalderia.ObjectModel.VirtualFramework
{
	/// <summary>
	/// Snapshots are always named together with their machine id, so a snapshot id alone is not
	/// enough to find one.
	/// </summary>
	public interface IMachineSnapshots
	{
		/// <summary>
		/// Enumerates all snapshots of a machine.
		/// </summary>
		/// <param name="machineId">
		/// ID of a virtual machine to find snapshots.
		/// </param>
		/// <param name="searchPattern">
		/// Pattern to search for snapshots.
		/// </param>
		/// <returns>
		/// A decorated list of virtual machine snapshots.
		/// </returns>

		[AllowedRole( Permission.Operator )]
		IEnumerable<MachineSnapshot> EnumMachineSnapshots( string machineId, string searchPattern );

		/// <summary>
		/// Returns virtual machine snapshot with specified ID.
		/// </summary>
		/// <param name="machineId">
		/// ID of a virtual machine to find snapshot.
		/// </param>
		/// <param name="snapshotId">
		/// ID of a virtual machine snapshot to get information.
		/// </param>
		/// <returns>
		/// Information about snapshot with specified ID.
		/// </returns>
		[AllowedRole( Permission.Operator )]
		MachineSnapshot GetMachineSnapshot( string machineId, string snapshotId );

		/// <summary>
		/// Returns the created snapshot; its id is used later for delete and revert.
		/// </summary>
		MachineSnapshot CreateMachineSnapshot( string machineId, string name, string description );

		/// <summary>
		/// Deletes the machine snapshot with the specified ID
		/// </summary>
		/// <param name="machineId">The virtual machine id</param>
		/// <returns>True on success; otherwise false</returns>
		bool DeleteMachineSnapshot( String machineId, String snapshotId );

		/// <summary>
		/// Reverts virtual machine to the specified snapshot state
		/// </summary>
		/// <param name="machineId">The virtual machine id</param>
		/// <param name="snapshotId">The snapshot id</param>
		/// <returns>True on success otherwise false</returns>
		bool RevertToSnapshot( String machineId, String snapshotId );
	}
}
