/*
 * A disposable manager of network connections. It converts between mapped drive paths and UNC
 * paths, adds, opens and drops connections, and logs the network service on and off.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface INetworkManager : System.IDisposable
    {
        IEnumerable<DataUnit> GetUncMappedUnits(IEnumerable<DataUnit> fromUnits);

        string GetUncFromMappedPath(string path);

        void AddConnection(INetworkConnection connection);

        INetworkConnection GetNetConnection(string path);

        INetworkConnection NewGuestNetConnection(string folderPath);

        void OpenNetConnection(INetworkConnection netCon);

        void OpenConnectionsForNetShareFolders(IEnumerable<string> folders);

        void LogonNetworkService();

        void LogoutNetworkService();

        bool IsAsNetworkService();

        string GetMappedPathFromUnc(string uncFilePath);

        void DropAllNetworkConnections();
    }
}
