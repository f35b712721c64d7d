#region using

using System;
using System.Collections.Generic;
using System.Collections;
using Jalderia.Common;
using Jalderia.Common.Security;

#endregion

namespace Jalderia.ObjectModel.VirtualFramework
{
	/// <summary>
	/// TMachine is the machine type returned by the enumerate and get calls. TDisks is the disk
	/// accessor type returned by GetDisks.
	/// </summary>
	public interface IMachines<TMachine, TDisks>
	{
		/// <summary>
		/// Enumerates all machine folder locations on the server.
		/// </summary>
		/// <param name="host">
		/// server url.
		/// </param>
		/// <param name="path">
		/// Enumerate folders only in the specified parent folder.
		/// If noot specified all datacenters should be enumerates.
		/// </param>
		/// <returns>
		/// Locations
		/// </returns>
		[AllowedRole( Permission.Operator )]
		IEnumerable<String> EnumMachineLocations( String host, IEnumerable<String> path );

		/// <summary>
		/// Enumerates all virtual machines in the specified folder according to the search pattern.
		/// </summary>
		/// <param name="host">
		/// Server url.
		/// </param>
		/// <param name="path">
		/// Enumerate machines only in the specified server folder.
		/// If not specified all folders should be enumerated.
		/// </param>
		/// <param name="searchPattern">
		/// Pattern to search for virtual machines.
		/// </param>
		/// <param name="recursive">
		/// Recursively enumerate subfolders
		/// </param>
		/// <returns>
		/// Decorated list of virtual machines.
		/// </returns>
		[AllowedRole( Permission.Operator )]
		IEnumerable<TMachine> EnumMachines( String host, IEnumerable<String> path, String searchPattern, bool recursive = false );

		/// <summary>
		/// Returns virtual machine with specified ID. If machine with such Id doesn't exist - throws appropriate exception.
		/// </summary>
		/// <param name="machineId">
		/// ID of a virtual machine to find.
		/// </param>
		/// <returns>
		/// Information about machine with specified ID.
		/// </returns>
		[AllowedRole( Permission.Operator )]
		TMachine GetMachine( String machineId );
		/// <summary>
		/// The timeout limits how long each power change may take. DeleteMachine has no timeout.
		/// </summary>
		void PowerOnMachine( String machineId, TimeSpan timeout );
		void PowerOffMachine( String machineId, TimeSpan timeout );
		void StartMachine( String machineId, TimeSpan timeout );
		void ShutDownMachine( String machineId, TimeSpan timeout );
		void SuspendMachine( String machineId, TimeSpan timeout );
		void ResumeMachine( String machineId, TimeSpan timeout );
		void RestartMachine( String machineId, TimeSpan timeout );
		void DeleteMachine( String machineId );
		void ResetMachine( String machineId, TimeSpan timeout );

		void SetMachineName( String machineId, String name );
		void SetMachineDescription( String machineId, String description );
		/// <summary>
		/// A null cpuCores or memoryMb appears to mean leave that setting unchanged.
		/// </summary>
		void SetMachineCpuAndMemory( String machineId, int? cpuCores, int? memoryMb );
		
		/// <summary>
		/// This overload takes no guest credentials; use the account overload where the guest needs
		/// a login.
		/// </summary>
		IHypervisorTools GetHypervisorTools( String machineId );
		/// <summary>
		/// Gets the machine hypervisor tools.
		/// </summary>
		/// <param name="machineId">The machine id.</param>
		/// <param name="account">The account.</param>
		/// <param name="password">The password.</param>
		IHypervisorTools GetHypervisorTools( String machineId, String account, String password );

		/// <summary>
		/// IEsxMachines hides this member with a new GetDisks that returns IEsxDisks.
		/// </summary>
		TDisks GetDisks( string machineId );
	}
}
