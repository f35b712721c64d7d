/*
 * Persistence for network connections per username and connection type: load, save, remove one by
 * network address, remove all, and test membership.
 */
namespace DorbeVex.Client.Library.Repositories
{
    using DorbeVex.Client.Library.Core;
    using System.Collections.Generic;

    public interface INetworkConnectionRepository
    {
        List<NetworkConnection> Load( string username, NetworkConnectionType netConnectionType );

        /// <summary>
        /// Save is the only call with a default type, OnlineBackupNetConnection; every other member
        /// here needs the type passed explicitly.
        /// </summary>
        void Save( NetworkConnection connection, string username,
                   NetworkConnectionType netConnectionType = NetworkConnectionType.OnlineBackupNetConnection );

        void Remove( string netAddress, string username, NetworkConnectionType netConnectionType );

        void RemoveAll( string username, NetworkConnectionType netConnectionType );
        bool Contains( string netAddress, string username, NetworkConnectionType netConnectionType );
    }
}
