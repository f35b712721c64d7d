/*
 * Represents a delta between a cached baseline and the current file, written to MyPath.
 * CreateDelta checks that the baseline's size is within a factor of two of the target's and
 * verifies the baseline's hash if one was given. It then prepares the folder and the network
 * connection and lets the delta factory that owns the baseline produce the delta. Hash and size
 * queries through ICacheFile throw NotSupportedException.
 */
using Alphaleonis.Win32.Filesystem;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Properties;
using System;
using System.Reflection;
using File = Alphaleonis.Win32.Filesystem.File;

namespace VALSAFEN.Client.Core.Engines.Backup.Caching
{
    public class DeltaFile : CacheBackupsetFile, IDeltaCacheFile
    {
        private static readonly ILog _log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The stored hash of the baseline; when it is null or empty, the integrity check is
        /// skipped.
        /// </summary>
        private readonly string _originalHash;
        private DateTime _myModificationTimeUtc;

        public DeltaFile(ICache cache, INetworkManager networkManager, DataUnit target, string filePath, string originalHash)
            : base(cache, networkManager, target, filePath)
        {
            _originalHash = originalHash;
        }

        string ICacheFile.Path { get { return MyPath; } }

        string ICacheFile.GetSha256() { throw new NotSupportedException("ICacheFile.Sha256"); }

        long ICacheFile.Size { get { throw new NotSupportedException("ICacheFile.Size"); } }

        public DataUnit CreateDelta(IBaseLineCacheFile original)
        {
            Guard.AgainstNull(original, "original");

            // Returns null, meaning no delta, when the sizes differ too much: for a 1000-byte
            // target the baseline must be 500 to 2000 bytes, and integer division turns a
            // 1001-byte target into a 500-byte lower bound.
            if (original.Size < (Target.Size / 2))
            {
                _log.Warn("Baseline is to big! Cached file=[{0}] is less than half size smaller of baseline=[{1}]", original.Size, Target.Size);

                return null;
            }

            if (original.Size > (2 * Target.Size))
            {
                _log.Warn("Baseline is to small! Cached file=[{0}] is more than half size bigger of baseline=[{1}]", original.Size, Target.Size);

                return null;
            }

            // A hash mismatch throws instead of returning null, so a corrupt baseline stops delta
            // generation for this file.
            if (!string.IsNullOrEmpty(_originalHash) && !original.CheckIntegrity(_originalHash)) {
                throw new DeltaGenerationException(string.Format(Resources.DeltaFile_CreateDelta_Actual_and_stored_hashes_mismatch_for___0__, original.Path));
            }

            if (NetCon != null) {
                NetworkManager.OpenNetConnection(NetCon);
            }

            if (!Directory.Exists(MyFolder))
            {
                Directory.CreateDirectory(MyFolder);
            }

            // A temporary target supplies its TempPath as the source; otherwise the target's own
            // path is read.
            var actualFilePath = Target.Path();
            var tempTarget = Target as ITemporary;

            if (tempTarget != null)
            {
                actualFilePath = tempTarget.TempPath;

            }
            _log.Info("Generating delta: orig=[{0}] target=[{1}] => delta=[{2}]...", original.Path, actualFilePath, MyPath);

            // The factory is resolved from the baseline's CachePath, fixed at construction, while
            // its current Path is the file read as the delta's source.
            Cache.DeltaFactoryResolver.ResolveByCachedFile(original.CachePath).CreateDelta(original.Path, actualFilePath, MyPath);
           
            // Copying the target's time and fingerprint lets the delta report the source file's
            // values.
            _myModificationTimeUtc = Target.ModificationTimeUtc();
            Fingerprint = Target.Fingerprint;

            _log.Info("Ok");

            return this;
        }

        public override DateTime ModificationTimeUtc()
        {
            if (_myModificationTimeUtc != default(DateTime))
                return _myModificationTimeUtc;

            return base.ModificationTimeUtc();
        }
    }
}
