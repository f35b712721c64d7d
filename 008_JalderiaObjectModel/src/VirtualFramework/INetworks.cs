#region using

using System;
using System.Collections.Generic;
using Jalderia.Common.Security;
using Jalderia.ObjectModel.VirtualFramework.Esx;

#endregion

namespace Jalderia.ObjectModel.VirtualFramework
{
	/// <summary>
	/// IEsxNetworks is an interface for an access to networks on machine before and during P2V conversion
	/// </summary>
	public interface INetworks
	{
		/// <summary>
		/// Enumerates all networks available on ESX
		/// </summary>
		/// <returns>Decorated list of networks</returns>
		[AllowedRole( Permission.Operator )]
		IEnumerable<Network> EnumNetworks( String server, SearchFilter searchFilter );

		/// <summary>
		/// Check id network by id exist, if not Throws NetworkNotFoundException
		/// </summary>
		/// <param name="networkId">Network Id</param>
		/// <returns>Network found, otherwise throws NetworkNotFoundException </returns>
		[AllowedRole( Permission.Operator )]
		Network GetNetwork( String networkId );

		/// <summary>
		/// Creates a new network on ESX server. 
		/// If there is a conflict, throws an exception that another network with the same MAC address exists.
		/// </summary>
		/// <param name="hostId">Host where will be created network</param>
		/// <param name="networkName">Name of the network to create</param>
		/// <returns>Created network</returns>
		[AllowedRole( Permission.Network )]
		Network CreateNetwork( String hostId, String networkName );

		/// <summary>
		/// Deletes network with specified id.
		/// </summary>
		/// <param name="networkId">Id of the network to delete</param>
		[AllowedRole( Permission.Network )]
		void DeleteNetwork( String networkId );
	}
}
