/*
 * Tracks the client's network share connections and converts paths between UNC and mapped-drive
 * forms. It builds its connection set lazily from the shares passed to the constructor. Callers
 * can add connections, look them up by path, or create guest connections for UNC folders. Opening
 * a connection may first log on as Network Service when the process runs as Local System or
 * Network Service. Its mutable state is the connection set and the Network Service logon context:
 * dropping the set makes the next access rebuild it from the configured shares, and Dispose drops
 * connections before logging out.
 */
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.Impersonation;
using VALSAFEN.SharedContext.Logging;
using DorbeVex.ObraLio.Contracts;
using System;
using System.Collections.Generic;
using System.Net;
using Operations.Logger;

namespace DorbeVex.Client.Library.Core
{
    public sealed class NetworkManager : Logged, INetworkManager, IDisposable
    {
        #region Fields and Properties

        /// <summary>
        /// Created on first access through NetConnectionSet and set back to null by
        /// DropAllNetworkConnections, so the next access rebuilds it from _netShares.
        /// </summary>
        private NetworkConnectionSet _netConnectionSet;
        /// <summary>
        /// Non-null only between LogonNetworkService and LogoutNetworkService; IsAsNetworkService
        /// reports exactly this.
        /// </summary>
        private IWindowsUserContext _networkServiceUserContext;
        private readonly NetShare[] _netShares;

        #endregion

        public NetworkManager(NetShare[] netShares = null)
        {
            // A null argument becomes an empty array so the NetConnectionSet getter can loop over
            // the shares without a null check.
            _netShares = netShares ?? Array.Empty<NetShare>();
        }

        #region Net utils
        
        /// <summary>
        /// Like the two path helpers below, this goes through the NetConnectionSet property, so the
        /// first call of any of them builds the connection set from the configured shares.
        /// </summary>
        public IEnumerable<DataUnit> GetUncMappedUnits(IEnumerable<DataUnit> fromUnits)
        {
            return NetConnectionSet.GetUncMappedUnits(fromUnits);
        }

        public string GetMappedPathFromUnc(string uncFilePath)
        {
            return NetConnectionSet.GetMappedPathFromUnc(uncFilePath);
        }

        public string GetUncFromMappedPath(string path)
        {
            return NetConnectionSet.GetUncFromMappedPath(path);
        }

        #endregion
        /// <summary>
        /// _networkServiceUserContext holds currently logged on Network Service and
        /// previously mapped shares needed by clients.
        /// </summary>
        public void AddConnection(INetworkConnection connection)
        {
            NetConnectionSet.Add(connection);
        }

        /// <summary>
        /// _networkServiceUserContext holds currently logged on Network Service and
        /// previously mapped shares needed by clients.
        /// </summary>
        public INetworkConnection GetNetConnection(string path)
        {
            return NetConnectionSet.Get(path);
        }

        public INetworkConnection NewGuestNetConnection(string folderPath)
        {
            Guard.AgainstNullOrEmpty(folderPath, "folderPath");

            // Only UNC paths are accepted; a local or mapped path throws instead of creating a
            // connection.
            if (!PathUtils.IsUnc(folderPath))
            {
                throw new ArgumentException("Shared folder should be UNC path!");
            }

            var netConnection = new NetworkConnection(folderPath, NetworkConnection.Guest());
            // The guest connection is registered in the set before it is returned, so later
            // lookups through the set can return it instead of creating another.
            NetConnectionSet.Add(netConnection);

            return netConnection;
        }

        public void OpenNetConnection(INetworkConnection netCon)
        {
            Guard.AgainstNull(netCon, "netCon");

            // if we could access folder just use it
            if (PathUtils.CanAccessFolder(netCon.RemoteName))
            {
                return;
            }

            Log.Debug("OpenNetConnection. Before connect to Net Share [{0}]", netCon.RemoteName);

            // The Network Service logon happens only when the process itself runs as Local System
            // or Network Service, and only if no logon context exists yet; an existing one is
            // reused.
            if (WindowsUserContext.AmILocalSystem() || WindowsUserContext.AmINetworkService())
            {
                if (!IsAsNetworkService())
                {
                    LogonNetworkService();
                }
            }

            if (!netCon.IsOpened)
            {
                netCon.Open();
            }
        }

        public void OpenConnectionsForNetShareFolders(IEnumerable<string> folders)
        {
            Guard.AgainstNull(folders, nameof(folders));

            foreach (var folder in folders)
            {
                // Non-UNC entries are skipped silently; for a UNC folder an existing connection is
                // reused, otherwise a guest connection is created, registered and opened.
                if (folder.IsUnc())
                {
                    var netCon = GetNetConnection(folder) ?? NewGuestNetConnection(folder);
                    OpenNetConnection(netCon);
                }
            }
        }

        public void LogonNetworkService()
        {
            // that is mean this method is possible to be called locally as SYSTEM or Local NetworkService user
            _networkServiceUserContext = WindowsUserContext.LogonAsNetworkService();
        }

        public void LogoutNetworkService()
        {
            // Connections are dropped before the logon context is disposed; when not logged on,
            // the call does nothing.
            if (_networkServiceUserContext != null)
            {
                DropAllNetworkConnections();

                _networkServiceUserContext.Dispose();
                _networkServiceUserContext = null;
            }
        }

        public void DropAllNetworkConnections()
        {
            if (_netConnectionSet != null)
            {
                _netConnectionSet.Dispose();
                _netConnectionSet = null;
            }
        }

        public NetworkConnectionSet NetConnectionSet
        {
            get
            {
                // The set is built once and then reused until dropped; each configured share
                // becomes one connection.
                if (_netConnectionSet == null)
                {
                    _netConnectionSet = new NetworkConnectionSet();

                    foreach (var share in _netShares)
                    {
                        // Shares with a null or empty RemoteName are skipped.
                        if (!string.IsNullOrEmpty(share.RemoteName))
                        {
                            try
                            {
                                // A share without credentials gets a guest connection, otherwise
                                // one using its login and password, in both cases with its
                                // LocalName.
                                var netCon = share.Credo == null
                                    ? NetworkConnection.NewGuest(
                                        share.RemoteName,
                                        share.LocalName)
                                    : NetworkConnection.New(
                                        share.RemoteName,
                                        new NetworkCredential(
                                            share.Credo.Login,
                                            share.Credo.Password),
                                        share.LocalName);
                                _netConnectionSet.Add(netCon);
                            }
                            catch (Exception ex)
                            {
                                // A share that fails to be created or added is logged and skipped,
                                // so the remaining shares are still added.
                                Log.Error(
                                    ex,
                                    "Failed to add share \"{0}\" to network connections!",
                                    share.RemoteName);
                            }                            
                        }
                    }
                }
                return _netConnectionSet;
            }
        }

        /// <summary>
        /// Logged On to NetworkService.
        /// </summary>
        public bool IsAsNetworkService()
        {
            return (_networkServiceUserContext != null);
        }
        
        #region Implementation of IDisposable
        public void Dispose()
        {
            // The set is already null by the time LogoutNetworkService runs, so the drop inside it
            // does nothing and only the logon context is disposed.
            DropAllNetworkConnections();
            LogoutNetworkService();
        }
        #endregion
    }
}
