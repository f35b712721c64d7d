/*
 * Wraps a backup data unit whose content is read from a cached copy, on disk or on a network
 * share, instead of from the unit itself. The constructor resolves the network connection for the
 * cache path and derives MyPath from it. Reads, subclass folder work and the on-disk timestamp all
 * go through MyPath, while size, protect path and modification time are forwarded to the wrapped
 * Target. Ending the backup confirms this file with the cache before ending the target's backup.
 */
using System;
using System.IO;

using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;

using Alphaleonis.Win32.Filesystem;

using File = Alphaleonis.Win32.Filesystem.File;
using Path = System.IO.Path;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public class CacheBackupsetFile : BackupsetFile
    {
        protected readonly DataUnit Target;
        protected readonly INetworkManager NetworkManager;
        protected readonly INetworkConnection NetCon;

        /// <summary>
        /// Passes null to the base and sets name to the target's path, so the cached copy is
        /// reported under the original file's name and keeps the target's local-to-remote mapping
        /// when it has one.
        /// </summary>
        protected CacheBackupsetFile(ICache cache, INetworkManager networkManager, DataUnit target, string filePath)
            : base(null)
        {
            Cache = Guard.AgainstNull(cache, "cache");

            NetworkManager = Guard.AgainstNull(networkManager, "networkManager");

            Target = Guard.AgainstNull(target, "Target");

            Guard.AgainstNullOrEmpty(filePath, "filePath");

            name = target.Path();

            if (target.IsMapped)
            {
                MapTo(target.MappedLocalRoot, target.MappedRemoteRoot);
            }

            NetCon = networkManager.GetNetConnection(filePath);
            // If no connection is registered for the path and it is a UNC path, a guest connection
            // is created for its parent directory, e.g. \\srv\share\c\f.bin gets one for
            // \\srv\share\c.
            if (NetCon == null && PathUtils.IsUnc(filePath))
            {
                NetCon = networkManager.NewGuestNetConnection(System.IO.Path.GetDirectoryName(filePath));
            }

            // With a connection, MyPath is the connection's remote form of the path; without one,
            // the given path is used as is.
            MyPath = NetCon == null ? filePath : NetCon.GetRemotePathFrom(filePath);

            // CachePath stays as set here, while MyPath may later be replaced by a subclass.
            CachePath = MyPath;
        }

        protected string MyPath { get; set; }

        protected string MyFolder { get { return System.IO.Path.GetDirectoryName(MyPath); } }

        protected ICache Cache { get; private set; }

        public string CachePath { get; private set; }

        public override long Size { get { return Target.Size; } set { Target.Size = value; } }

        public override string ProtectPath()
        {
            return Target.ProtectPath();
        }

        public override Stream OpenRead()
        {
            if (NetCon != null)
            {
                // The connection is opened before each read so that the share is reachable when
                // the file is opened.
                NetworkManager.OpenNetConnection(NetCon);
            }

            return File.Open(MyPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public override void EndBackup()
        {
            Cache.Confirm(this);
            Target.EndBackup();
        }

        private DateTime _modificationTimeUtc;

        public override DateTime ModificationTimeUtc()
        {
            // The last write time of the cached file is read once and kept; a default value counts
            // as not yet read.
            if (_modificationTimeUtc == default(DateTime))
            {
                _modificationTimeUtc = File.GetLastWriteTimeUtc(MyPath); 
            }

            return _modificationTimeUtc;
        }

        public override DateTime ModificationTime 
        { 
            get { return Target.ModificationTime; } 
            set { Target.ModificationTime = value; }
        }
    }
}
