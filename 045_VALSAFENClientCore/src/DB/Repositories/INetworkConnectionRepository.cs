/*
 * Stores network connections per username and NetworkConnectionType. Removal and lookup are done
 * by net address, so the address together with the user and the type names one entry.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Backup;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public interface INetworkConnectionRepository
    {
        List<NetworkConnection> Load(string username, NetworkConnectionType netConnectionType);

        /// <summary>
        /// Save is the only member whose connection type is optional; it defaults to
        /// OnlineBackupNetConnection.
        /// </summary>
        void Save(NetworkConnection connection, string username, NetworkConnectionType netConnectionType = NetworkConnectionType.OnlineBackupNetConnection);

        void Remove(string netAddress, string username, NetworkConnectionType netConnectionType);

        void RemoveAll(string username, NetworkConnectionType netConnectionType);
        bool Contains(string netAddress, string username, NetworkConnectionType netConnectionType);
    }
}
