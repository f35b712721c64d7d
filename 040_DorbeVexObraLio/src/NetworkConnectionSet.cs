namespace VALSAFEN.Client.Core.Engines.Backup
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using DorbeVex.Client.Library.Core;
    using DorbeVex.Client.Library.Core.Backup;
    using DorbeVex.Client.Library.Tools;
    using DorbeVex.Common.Logging;
    using DorbeVex.ObraLio.Transfer;
    using Operations.Logger;
    using VALSAFEN.Client.Core.Engines.Backup;
    using VALSAFEN.Client.Core.Engines.Domain;

    /// <summary>
    /// Tracks network connections split by whether they are guest or not, keeps drive letter
    /// mappings in both directions, and disposes every connection it has seen.
    /// </summary>
    public class NetworkConnectionSet : IDisposable
    {
        /// <summary>
        /// Interface for logging.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLog(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Backup network shares that the current user is use.
        /// </summary>
        private readonly Dictionary<string, NetworkConnection> guestNetCons = new Dictionary<string, NetworkConnection>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Backup network shares being used by other users.
        /// </summary>
        private readonly Dictionary<string, NetworkConnection> otherNetCons = new Dictionary<string, NetworkConnection>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Current user's file share paths.
        /// </summary>
        private readonly Fileset guestPaths = new Fileset();

        /// <summary>
        /// Other user's file share paths.
        /// </summary>
        private readonly Fileset otherPaths = new Fileset();

        /// <summary>
        /// A mapping of network share remote name to local name.
        /// </summary>
        private readonly Dictionary<string, string> remoteNameToLocalName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Inverse of the <see cref="remoteNameToLocalName"/> mapping for quick search for remote name by local name.
        /// </summary>
        private readonly Dictionary<string, string> localNameToRemoteName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Holds every connection added or created here, including ones replaced in the per-user
        /// dictionaries, so Dispose reaches all of them.
        /// </summary>
        private readonly HashSet<NetworkConnection> allNetCons = new HashSet<NetworkConnection>();

        /// <summary>
        /// Add the network connection to the correct user share space.
        /// </summary>
        /// <param name="netCon">The network connection to add.</param>
        public void Add(NetworkConnection netCon)
        {
            if (netCon == null)
            {
                throw new ArgumentNullException("netCon");
            }

            // Keys are remote names compared case-insensitively, so a later connection for the
            // same share replaces the earlier one in its dictionary.
            if (netCon.IsGuest)
            {
                this.guestPaths.Include(netCon.RemoteName);
                this.guestNetCons[netCon.RemoteName] = netCon;
            }
            else
            {
                this.otherPaths.Include(netCon.RemoteName);
                this.otherNetCons[netCon.RemoteName] = netCon;
            }

            // Only mapped connections enter the two name maps, so an unmapped share has no local
            // name and is never rewritten from a drive root.
            if (netCon.IsMapped)
            {
                this.localNameToRemoteName[netCon.LocalName] = netCon.RemoteName;
                this.remoteNameToLocalName[netCon.RemoteName] = netCon.LocalName;
            }

            // Added even when a dictionary entry was overwritten, so the replaced connection is
            // still disposed.
            this.allNetCons.Add(netCon);

            if (Log.IsInfoEnabled)
            {
                Log.Info(string.Format("network=\"{0}\", mapping=\"{1}\", login=\"{2}\"", netCon.RemoteName, netCon.LocalName, netCon.Login), new object[0]);
            }
        }

        /// <summary>
        /// Get the network connection for <paramref name="path"/>.
        /// </summary>
        /// <param name="path">The path to get the connection for.</param>
        /// <returns>The network connection to use.</returns>
        public NetworkConnection Get(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentNullException("path");
            }

            var rootPath = Path.GetPathRoot(path);
            string remotePath;

            // A path under a mapped drive root is rewritten to the share path first, because the
            // filesets hold remote names.
            if (this.localNameToRemoteName.TryGetValue(rootPath, out remotePath))
            {
                var localPath = path.Substring(rootPath.Length);
                // The remainder is trimmed of separators so Path.Combine does not treat it as
                // rooted and drop the remote part.
                path = Path.Combine(remotePath, localPath.Trim(Path.DirectorySeparatorChar));
            }

            NetworkConnection otherNetCon = null;
            NetworkConnection guestNetCon = null;

            var otherFi = this.otherPaths.GetClosestTo(path);
            var guestFi = this.guestPaths.GetClosestTo(path);

            if (otherFi != null)
            {
                this.otherNetCons.TryGetValue(otherFi.Path, out otherNetCon);
            }

            if (guestFi != null)
            {
                this.guestNetCons.TryGetValue(guestFi.Path, out guestNetCon);
            }

            if (guestNetCon == null && otherNetCon == null)
            {
                return null;
            }

            // Resolved before choosing, since an unmapped match may be replaced by a new mapped
            // connection.
            var localName = this.GetLocalName(path);

            // A non-guest match wins over a guest match for the same path.
            if (otherNetCon != null)
            {
                // The new connection replaces the stored one, so later calls for this share return
                // the mapped connection instead of creating another.
                if (!otherNetCon.IsMapped && !string.IsNullOrEmpty(localName))
                {
                    var netcon = this.DoNetworkConnection(otherNetCon.RemoteName, localName, otherNetCon.Credentials);
                    this.otherNetCons[otherNetCon.RemoteName] = netcon;
                    return netcon;
                }

                return otherNetCon;
            }

            if (guestNetCon != null)
            {
                if (!guestNetCon.IsMapped && !string.IsNullOrEmpty(localName))
                {
                    var netcon = this.DoNetworkConnection(guestNetCon.RemoteName, localName, guestNetCon.Credentials);
                    this.guestNetCons[guestNetCon.RemoteName] = netcon;
                    return netcon;
                }

                return guestNetCon;
            }

            return null;
        }

        /// <summary>
        /// Find a drive letter mapping using the enclosing folder.
        /// </summary>
        /// <param name="x">Path to search for.</param>
        /// <returns>null if fails to find.</returns>
        private string GetLocalName(string x)
        {
            string localName = null;
            // Leading separators are removed, so a UNC path is searched without its leading
            // separators.
            var src = x.TrimStart(Path.DirectorySeparatorChar);
            // Walks up one folder at a time until a mapped enclosing share is found or no
            // separator remains; returns null when none is found.
            while (src != null)
            {
                var fi = this.otherPaths.GetClosestTo(src);
                // Non-guest shares are tried before guest shares at each level.
                if (fi != null && this.remoteNameToLocalName.TryGetValue(fi.Path, out localName) && !string.IsNullOrEmpty(localName))
                {
                    break;
                }

                fi = this.guestPaths.GetClosestTo(src);
                if (fi != null && this.remoteNameToLocalName.TryGetValue(fi.Path, out localName) && !string.IsNullOrEmpty(localName))
                {
                    break;
                }

                var i = src.LastIndexOf(Path.DirectorySeparatorChar);
                src = (i < 0) ? null : src.Substring(0, i);
            }

            return localName;
        }

        /// <summary>
        /// Create a network connection.
        /// </summary>
        /// <param name="remoteName">Remote mapped to local by the connection.</param>
        /// <param name="localName">Local mapped to the remote by the connection.</param>
        /// <param name="credentials">Login credentials to use to connect to the remote share.</param>
        /// <returns>The connected <see cref="NetworkConnection"/> instance.</returns>
        private NetworkConnection DoNetworkConnection(string remoteName, string localName, System.Net.NetworkCredential credentials)
        {
            var netCon = new NetworkConnection(remoteName, credentials, localName);
            // Registered so Dispose releases it alongside the connections passed to Add.
            this.allNetCons.Add(netCon);

            return netCon;
        }

        /// <summary>
        /// Get the <see cref="NetworkConnection.LocalName"/> for each connection mapped.
        /// </summary>
        /// <returns>A hash set of all the local names for all mapped network connections.</returns>
        public HashSet<string> MappedRoots()
        {
            // A fresh copy, so callers can change it without touching the mapping.
            HashSet<string> ret = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var x in this.localNameToRemoteName.Keys)
            {
                ret.Add(x);
            }

            return ret;
        }

        /// <summary>
        /// Disposes every tracked connection but leaves the collections filled.
        /// </summary>
        /// <summary>
        /// A path on a mapped drive ("Z:\a.txt") in its share form ("\\server\share\a.txt"); any
        /// other path as it is.
        /// </summary>
        public string GetUncFromMappedPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            var rootPath = Path.GetPathRoot(path);
            string remotePath;
            if (string.IsNullOrEmpty(rootPath) || !this.TryGetRemoteName(rootPath, out remotePath))
            {
                return path;
            }

            return Path.Combine(remotePath, path.Substring(rootPath.Length).Trim(Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// A share path in its mapped drive form; any other path as it is.
        /// </summary>
        public string GetMappedPathFromUnc(string uncFilePath)
        {
            if (string.IsNullOrEmpty(uncFilePath))
            {
                return uncFilePath;
            }

            foreach (var x in this.remoteNameToLocalName)
            {
                if (!string.IsNullOrEmpty(x.Value) && uncFilePath.StartsWith(x.Key, StringComparison.OrdinalIgnoreCase))
                {
                    return Path.Combine(x.Value.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, uncFilePath.Substring(x.Key.Length).Trim(Path.DirectorySeparatorChar));
                }
            }

            return uncFilePath;
        }

        /// <summary>
        /// The units that lie on a mapped drive, each marked with its drive and share.
        /// </summary>
        public IEnumerable<DataUnit> GetUncMappedUnits(IEnumerable<DataUnit> fromUnits)
        {
            var result = new List<DataUnit>();
            foreach (var unit in fromUnits)
            {
                var rootPath = Path.GetPathRoot(unit.Path());
                string remotePath;
                if (!string.IsNullOrEmpty(rootPath) && this.TryGetRemoteName(rootPath, out remotePath))
                {
                    unit.MapTo(rootPath.TrimEnd(Path.DirectorySeparatorChar), remotePath);
                    result.Add(unit);
                }
            }

            return result;
        }

        private bool TryGetRemoteName(string rootPath, out string remotePath)
        {
            return this.localNameToRemoteName.TryGetValue(rootPath, out remotePath)
                || this.localNameToRemoteName.TryGetValue(rootPath.TrimEnd(Path.DirectorySeparatorChar), out remotePath);
        }

        public void Dispose()
        {
            foreach (var x in this.allNetCons)
            {
                x.Dispose();
            }
        }
    }
}
