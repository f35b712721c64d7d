/*
 * Tracks the network share connections used by the backup engine, converts between UNC and mapped
 * drive paths, and opens connections when they are needed. Every lookup and add goes through one
 * NetworkConnectionSet, which is built from the configured shares on first access. Dropping the
 * set clears the field, so the next access rebuilds it from configuration alone. When the process
 * runs as LocalSystem or NetworkService and cannot reach a share folder, it logs on as
 * NetworkService and keeps that context until logout or disposal.
 */
using System;
using System.Collections.Generic;
using System.Net;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using NetworkConnection = VALSAFEN.Client.Core.Engines.Backup.NetworkConnection;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public class NetworkManager : Logged, INetworkManager, IDisposable
    {
        private NetworkConnectionSet _netConSet;
        private IWindowsUserContext _netServiceContext;
        /// <summary>
        /// Never null: the constructor substitutes an empty array, so the NetConnectionSet getter
        /// can loop over it without a check.
        /// </summary>
        private readonly NetShare[] _netShares;

        public NetworkManager(NetShare[] netShares = null)
        {
            _netShares = netShares ?? new NetShare[0];
        }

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

        public void AddConnection(INetworkConnection connection)
        {
            // The cast means only the concrete NetworkConnection type can be added; any other
            // INetworkConnection implementation throws InvalidCastException here.
            NetConnectionSet.Add((NetworkConnection)connection);
        }

        public INetworkConnection GetNetConnection(string path)
        {
            return NetConnectionSet.Get(path);
        }

        public INetworkConnection NewGuestNetConnection(string folderPath)
        {
            Guard.AgainstNullOrEmpty(folderPath, "folderPath");
            // Null or empty paths fail the guard above; only UNC paths such as \\server\share get
            // past this check.
            if (!PathUtils.IsUnc(folderPath))
            {
                throw new ArgumentException("name isn't unc");
            }
            var connection = new NetworkConnection(folderPath, NetworkConnection.Guest(), null);
            NetConnectionSet.Add((NetworkConnection)connection);
            return connection;
        }

        public void OpenNetConnection(INetworkConnection netCon)
        {
            Guard.AgainstNull(netCon, "netCon");
            // If the folder is already reachable, the method returns without logging on and
            // without opening netCon.
            if (PathUtils.CanAccessFolder(netCon.RemoteName))
            {
                return;
            }
            Log.Debug("can't access, creating shared net connection to {0}", netCon.RemoteName);
            // Impersonation happens only for these two process identities; a second call skips the
            // logon because IsAsNetworkService sees the stored context.
            if (DorbeVex.Client.Library.Core.Impersonation.WindowsUserContext.AmILocalSystem()
                || DorbeVex.Client.Library.Core.Impersonation.WindowsUserContext.AmINetworkService())
            {
                if (!IsAsNetworkService())
                {
                    LogonNetworkService();
                }
            }
            // Skips Open when the connection is already open, so calling this method again does
            // not open it a second time.
            if (!netCon.IsOpened)
            {
                netCon.Open();
            }
        }

        public void OpenConnectionsForNetShareFolders(IEnumerable<string> folders)
        {
            Guard.AgainstNull(folders, "folders");
            foreach (var f in folders)
            {
                if (StringExtensions.IsUnc(f))
                {
                    // Reuses a connection already in the set, including the configured shares;
                    // otherwise a guest connection is created and registered. Non-UNC entries are
                    // skipped without error.
                    var con = GetNetConnection(f) ?? NewGuestNetConnection(f);
                    OpenNetConnection(con);                    
                }
            }
        }

        public void LogonNetworkService()
        {
            // Storing the context makes IsAsNetworkService return true and lets
            // LogoutNetworkService release it later.
            _netServiceContext = DorbeVex.Client.Library.Core.Impersonation.WindowsUserContext.LogonAsNetworkService();
        }

        public void LogoutNetworkService()
        {
            if (null != _netServiceContext)
            {
                // Connections are dropped while the logon context is still alive; the set is
                // rebuilt from configuration on its next access.
                DropAllNetworkConnections();
                _netServiceContext.Dispose();
                _netServiceContext = null;
            }
        }

        public void DropAllNetworkConnections()
        {
            if (null != _netConSet)
            {
                _netConSet.Dispose();
                _netConSet = null;
            }
        }

        /// <summary>
        /// All net connections, creating them on the fly if necessary
        /// </summary>
        /// <remarks>Creates simple, unauthenticated connections to any network shares defined in the config file
        /// </remarks>
        public NetworkConnectionSet NetConnectionSet
        {
            get
            {
                // Lazy build: the set is created on first use and again after
                // DropAllNetworkConnections has cleared it.
                if (null == _netConSet)
                {
                    _netConSet = new NetworkConnectionSet();
                    foreach (NetShare netShare in _netShares)
                    {
                        if (!string.IsNullOrEmpty(netShare.RemoteName))
                        {
                            try
                            {
                                // A share with no Credo gets a guest connection; otherwise a
                                // NetworkCredential is built from its Login and Password.
                                INetworkConnection netCon = null == netShare.Credo
                                                                ? NetworkConnection.NewGuest(
                                                                    netShare.RemoteName,
                                                                    netShare.LocalName)
                                                                : NetworkConnection.New(
                                                                    netShare.RemoteName,
                                                                    new NetworkCredential(
                                                                        netShare.Credo.Login,
                                                                        netShare.Credo.Password),
                                                                    netShare.LocalName);
                                _netConSet.Add((NetworkConnection)netCon);
                            }
                            catch (Exception ex)
                            {
                                // A share that fails to configure is logged and skipped, so the
                                // remaining shares are still added and the set is still returned.
                                Log.Error(ex, "Failed to configure network connection to {0}",
                                    netShare.RemoteName);
                            }
                        }
                    }
                }
                return _netConSet;
            }
        }

        public bool IsAsNetworkService()
        {
            // True only between LogonNetworkService and LogoutNetworkService.
            return null != _netServiceContext;
        }

        /// <summary>
        /// Drop net connections and context if running as NetworkService
        /// </summary>
        public void Dispose()
        {
            // LogoutNetworkService calls DropAllNetworkConnections again, but that second call
            // does nothing because the field is already null.
            DropAllNetworkConnections();
            LogoutNetworkService();
        }
    }
}
