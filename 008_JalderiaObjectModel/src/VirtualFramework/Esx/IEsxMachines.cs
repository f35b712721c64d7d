#region using

using System;
using System.Collections.Generic;
using Jalderia.Common;
using Jalderia.Common.Security;

#endregion

namespace Jalderia.ObjectModel.VirtualFramework.Esx
{
	/// <summary>
	/// Binds the generic machines interface to ESX machines and ESX disks.
	/// </summary>
	public interface IEsxMachines : IMachines< EsxMachine, IEsxDisks >
	{
		/// <summary>
		/// Creates new empty VM
		/// </summary>
		/// <param name="server">URL of ESX server or name of VC instance</param>
		/// <param name="name">VM Name</param>
		/// <param name="description">VM Description</param>
		/// <param name="host">Hostname of machine where to create new VM in case of VC server</param>
		/// <param name="datastore">Path to datastore</param>
		/// <param name="vmfolder">Path to VM folder</param>
		/// <param name="resourcePool">Path to resource pool</param>
		/// <param name="ovfPackage">Data section of OVF package.</param>
		EsxMachine CreateMachine( String server, String name, String description, String host, IEnumerable<String> datastore, IEnumerable<String> vmfolder, IEnumerable<String> resourcePool, String ovfPackage );

		/// <summary>
		/// Creates new empty VM
		/// </summary>
		/// <param name="name">VM Name</param>
		/// <param name="description">VM Description</param>
		/// <param name="host">Hostname of machine where to create new VM in case of VC server</param>
		/// <param name="datastore">Path to datastore</param>
		/// <param name="vmfolder">Path to VM folder</param>
		/// <param name="resourcePool">Path to resource pool</param>
		EsxMachine CreateMachine( String name, String description, String host, IEnumerable<String> datastore, IEnumerable<String> vmfolder, IEnumerable<String> resourcePool, String machineId, String snapshotId, bool fullClone );

		/// <summary>
		/// Creates a VM of the given hardware version with set memory and CPU count, instead of
		/// using an OVF package or a clone source.
		/// </summary>
		EsxMachine CreateMachine( String server, String name, String description, String host, IEnumerable<String> datastore, IEnumerable<String> vmfolder, IEnumerable<String> resourcePool, int version, int memoryMb, int cpuCoresNumber );

		/// <summary>
		/// new hides the inherited GetDisks so callers get IEsxDisks without a cast.
		/// </summary>
		new IEsxDisks GetDisks( String machineId );

		/// <summary>
		/// Reads and writes single key and value entries of the VM extra configuration.
		/// </summary>
		String GetExtraConfigOption( String machineId, String optionKey );
		
		void SetExtraConfigOption( String machineId, String optionKey, String optionValue );
	}
}
