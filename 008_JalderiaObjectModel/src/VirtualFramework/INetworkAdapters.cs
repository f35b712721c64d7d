#region using

using System;
using System.Collections.Generic;
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.ObjectModel.VirtualFramework.Esx;

#endregion

namespace Jalderia.ObjectModel.VirtualFramework
{
	/// <summary>
	/// Adapter ids are scoped to a machine, so every call takes both ids. CreateNetworkAdapter
	/// leaves the new adapter unattached, so AttachNetworkAdapter must follow to connect it.
	/// </summary>
	public interface INetworkAdapters
	{
		/// <summary>
		/// Enumerates all network adapters for VM specified by its ID
		/// </summary>
		/// <param name="machineId">VM virtual machine Id</param>
		/// <returns>Decorated list of NetworkAdapter objects</returns>
		[AllowedRole( Permission.Operator )]
		IEnumerable<NetworkAdapter> EnumNetworkAdapters( String machineId );
		
		/// <summary>
		/// Finds network adapter by its Id on VM with specified Id
		/// </summary>
		/// <param name="machineId">VM id</param>
		/// <param name="adapterId">Adapter Id</param>
		/// <returns>Decorated network adapter object</returns>
		[AllowedRole( Permission.Operator )]
		NetworkAdapter GetNetworkAdapter( String machineId, String adapterId );

		/// <summary>
		/// Attaches the network adapter to the specified network in the specified VM
		/// </summary>
		/// <param name="machineId">VM id</param>
		/// <param name="adapterId">Adapter id</param>
		/// <param name="networkId">Network id</param>
		void AttachNetworkAdapter( String machineId, String adapterId, String networkId );

		/// <summary>
		/// Detaches the network adapter from the network
		/// </summary>
		/// <param name="machineId">VM id</param>
		/// <param name="adapterId">Adapter id</param>
		void DetachNetworkAdapter( String machineId, String adapterId );

		/// <summary>
		/// Disables the network adapter on a guest.
		/// </summary>
		/// <param name="machineId">VM id</param>
		/// <param name="adapterId">Adapter id</param>
		void DisableNetworkAdapter( String machineId, String adapterId );

		/// <summary>
		/// Enables the network adapter on a guest and connects it to the network.
		/// </summary>
		/// <param name="machineId">VM id</param>
		/// <param name="adapterId">Adapter id</param>
		void EnableNetworkAdapter( String machineId, String adapterId );

		/// <summary>
		/// Creates the new network adapter which is not attached to any network yet.
		/// </summary>
		/// <param name="machineId">VM Id</param>
		/// <param name="adapterType">The type of network adapter as it is enlisted in ESX config</param>
		/// <returns>Created network adapter object</returns>
		NetworkAdapter CreateNetworkAdapter( String machineId, String adapterType );
	
		/// <summary>
		/// Deletes network adapter from VM
		/// </summary>
		/// <param name="machineId">VM id</param>
		/// <param name="adapterId">Adapter id</param>
		void DeleteNetworkAdapter( String machineId, String adapterId );
	}

}
