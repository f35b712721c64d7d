/*
 * Represents a baseline copy of a data unit stored in the cache. CreateCache opens any network
 * connection and makes sure the folder exists. It then asks the delta factory that accepts the
 * target to write the baseline to MyPath, and the factory may choose another path, which replaces
 * MyPath. Size and integrity checks go to the delta factory resolved from the cached file's path,
 * and the hash comes from the fingerprint calculator run over this object.
 */
using Alphaleonis.Win32.Filesystem;

using Operations.Logger;

using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Tools;
using VALSAFEN.Client.Core.Properties;

using System;
using System.Reflection;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public class CacheFile : CacheBackupsetFile, IBaseLineCacheFile
    {
        private static readonly ILog Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IFingerprintCalculator _fingerprintCalculator;
        private DateTime _myModificationTimeUtc;

        public CacheFile(ICache cache, INetworkManager networkManager, IFingerprintCalculator fingerprintCalculator, DataUnit target, string filePath)
            : base(cache, networkManager, target, filePath)
        {
            _fingerprintCalculator = Guard.AgainstNull(fingerprintCalculator, "fingerprintCalculator");
        }

        /// <summary>
        /// Path reports the current MyPath, which after CreateCache can differ from CachePath.
        /// </summary>
        string ICacheFile.Path { get { return MyPath; } }

        string ICacheFile.GetSha256()
        {
            return _fingerprintCalculator.Compute(this).Hash;
        }

        /// <summary>
        /// -1 marks a size not yet computed; the first read asks the delta factory and keeps its
        /// result.
        /// </summary>
        private long _mySize = -1;
        long ICacheFile.Size
        {
            get
            {
                if (_mySize != -1)
                {
                    return _mySize;
                }

                // The connection must be open before the factory reads a cached file on a share.
                if (NetCon != null)
                {
                    NetworkManager.OpenNetConnection(NetCon);
                }
                var deltaFactory = Cache.DeltaFactoryResolver.ResolveByCachedFile(MyPath);
                _mySize = deltaFactory.GetBaseLineSize(this);
                return _mySize;
            }
        }

        public bool CheckIntegrity(string referenceSha256)
        {
            var deltaFactory = Cache.DeltaFactoryResolver.ResolveByCachedFile(MyPath);
            return deltaFactory.CheckIntegrity(this, referenceSha256);
        }

        public bool IsNeedToDelete { get; private set; }

        public DataUnit CreateCache(ICancellation cancellation)
        {
            Guard.AgainstNull(cancellation, "cancellation");

            Log.Info("Caching to [{0}]...", MyPath);

            if (NetCon != null) {
                NetworkManager.OpenNetConnection(NetCon);
            }

            // GetPathRoot of a UNC folder is the share itself, e.g. \\srv\share for
            // \\srv\share\dir, so when the folder is exactly the share root no creation is
            // attempted.
            var pr = System.IO.Path.GetPathRoot(MyFolder);
            var isUncRoot = !string.IsNullOrWhiteSpace(pr) && pr.IsUnc() && pr.Equals(MyFolder, StringComparison.OrdinalIgnoreCase);

            if (!Directory.Exists(MyFolder) && !isUncRoot)
            {
                Directory.CreateDirectory(MyFolder);
            }

            // Throws a DeltaGenerationException rather than returning null when no factory accepts
            // the target.
            if (!Cache.DeltaFactoryResolver.TryResolveByBaseLine(Target, out IDeltaFactory deltaFactory)) {
                throw new DeltaGenerationException(Resources.DeltaFile_CreateDelta_DeltaFactoryCouldNotBeResolved);
            }

            var resultPath = deltaFactory.CreateBaseLine(Target, MyPath, cancellation);
            if (MyPath != resultPath)
            {
                // When the factory writes elsewhere, MyPath follows it and the file is flagged for
                // deletion unless the target is ITemporary.
                MyPath = resultPath;
                IsNeedToDelete = (!(Target is ITemporary));
            }

            // The target's time and fingerprint are copied so that this object reports the source
            // file's values, not those of the cache file on disk.
            _myModificationTimeUtc = Target.ModificationTimeUtc();
            Fingerprint = Target.Fingerprint;

            Log.Info("Ok");

            return this;
        }

        public override DateTime ModificationTimeUtc()
        {
            // Falls back to the on-disk write time of the cached file only until CreateCache has
            // set the target's time.
            if (_myModificationTimeUtc != default(DateTime))
                return _myModificationTimeUtc;

            return base.ModificationTimeUtc();
        }
    }
}
