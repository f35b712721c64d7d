using System.Collections.Generic;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using System;

namespace DorbeVex.Client.Library.Core
{
    /// <summary>
    /// Connection groups, so each use case can open and drop its own network connections.
    /// </summary>
    public enum NetworkConnectionType
    {
        OnlineBackupNetConnection,
        ImageStreamNetConnection,
        MsSqlNetConnection,
        ExchangeNetConnection,
        /// <summary>
        /// Refers to every connection type at once.
        /// </summary>
        All,
        LocalBackupTargetNetConnection,
        BaremetalNetworkConnection
    }
}

namespace DorbeVex.Client.Library
{
    // ReSharper disable InconsistentNaming
    /// <summary>
    /// Defines an object that can be used to manipulate network connection profiles as well as map and unmap network drives, 
    /// disconnect and query network connections. Additionally provides methods to connect and disconnect network connections 
    /// for several shared folders and suports different connections for different usecases like backup fileset, image streaming and others.
    /// </summary>
    public interface INetworkManager : IDisposable
    {
        /// <summary>
        /// Creates a collection of <see cref="DataUnit"/>s with mapped Unc property.
        /// </summary>
        /// <param name="fromUnits">The data units.</param>
        IEnumerable<DataUnit> GetUncMappedUnits(IEnumerable<DataUnit> fromUnits);

        /// <summary>
        /// Trying to convert network drive path to network UNC path.
        /// If it would be succesfull then new network connection will be disconnected.
        /// </summary>
        /// <param name="path">The net path.</param>
        string GetUncFromMappedPath(string path);

        /// <summary>
        /// Adds the connection.
        /// </summary>
        /// <param name="connection">The connection.</param>
        void AddConnection(INetworkConnection connection);

        /// <summary>
        /// Gets an existing INetworkConnection object that corresponds to the specified file system path.
        /// </summary>
        /// <param name="path">The file system node path.</param>
        /// <returns>The connection instance if found, otherwise throw InvalidOperationException.</returns>
        INetworkConnection GetNetConnection(string path);

        /// <summary>
        /// Creates new INetworkConnection object with a guest credentials.
        /// </summary>
        /// <param name="folderPath">UNC folder path </param>
        INetworkConnection NewGuestNetConnection(string folderPath);

        /// <summary>
        /// Opens a network connection using specified credentials.
        /// </summary>
        void OpenNetConnection(INetworkConnection netCon);

        /// <summary>
        /// Opens connections for network shared folders
        /// </summary>
        void OpenConnectionsForNetShareFolders(IEnumerable<string> folders);

        /// <summary>
        ///Impersonate a network service.
        /// </summary>
        void LogonNetworkService();

        /// <summary>
        /// Ends the impersonation and revert back to previous security context.
        /// </summary>
        void LogoutNetworkService();

        /// <summary>
        /// Determines whether a process is running with NetworkService.
        /// </summary>
        /// <returns></returns>
        bool IsAsNetworkService();

        /// <summary>
        /// The reverse of GetUncFromMappedPath: maps a UNC path back to a drive path.
        /// </summary>
        string GetMappedPathFromUnc(string uncFilePath);

        /// <summary>
        /// Drops all active network connections
        /// </summary>
        void DropAllNetworkConnections();
    }
}
