/*
 * Creates the upload stream for each data unit. It chooses either a variant that also mirrors the
 * encrypted output into a shared-cache temp file or one that writes to the cloud only. The
 * constructor prepares the shared-cache directories once, and every CreateUploadStream call checks
 * the settings and the cache folder again before choosing. The fail resolver is only stored and
 * exposed here.
 */
using System;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedContext.Logging;
using Operations;
using Operations.Logger;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public class UploadCombinedStreamFactory : Logged, IUploadCombinedStreamFactory
    {
        private readonly SharedCacheSettings _sharedCacheSettings;

        public UploadCombinedStreamFactory(ISharedCacheBackupFailResolver failResolver, SharedCacheSettings sharedCacheSettings)
        {
            _sharedCacheSettings = Guard.AgainstNull(sharedCacheSettings, nameof(sharedCacheSettings));

            // Not null-checked, so FailResolver may be null.
            FailResolver = failResolver;
            Prepare();
        }

        public UploadCombinedStreamBase CreateUploadStream(
            Account account,
            DataUnit dataUnit,
            string cloudFileName,
            ZipLevelResolver zipLevelResolver,
            IEncKey encKey,
            IUploadStream targetCloudStream,
            long sourceFileSize,
            ICancellation cancel)
        {
            // The account is used only by the shared-cache variant.
            if (CanUseSharedCache(dataUnit))
            {
                return new UploadToCloudAndSharedCacheStream(
                    account,
                    dataUnit,
                    cloudFileName,
                    zipLevelResolver,
                    encKey,
                    targetCloudStream,
                    sourceFileSize,
                    _sharedCacheSettings,
                    cancel);
            }

            return new UploadToCloudOnlyCombinedStream(
                dataUnit,
                cloudFileName,
                zipLevelResolver,
                encKey,
                targetCloudStream,
                sourceFileSize,
                cancel);
        }

        public ISharedCacheBackupFailResolver FailResolver { get; }

        private void Prepare()
        {
            using (var operation = this.Operation(0, nameof(Prepare)))
            {
                try
                {
                    // Directories are created only when caching is enabled and path creation is
                    // allowed.
                    if (!_sharedCacheSettings.Enabled || !_sharedCacheSettings.CreatePath)
                    {
                        return;
                    }

                    Directory.CreateDirectory(_sharedCacheSettings.CachePath);
                    Directory.CreateDirectory(_sharedCacheSettings.TempPath);
                }
                catch(Exception e)
                {
                    // Failures are logged on the operation and not thrown, so construction still
                    // succeeds; a missing cache folder is later rejected by CanUseSharedCache.
                    operation.Error(e);
                }
            }
        }

        private bool CanUseSharedCache(DataUnit dataUnit)
        {
            // Delta files always go to the cloud only.
            if (dataUnit is VALSAFEN.Client.Core.Engines.Backup.Caching.DeltaFile)
            {
                return false;
            }

            if (!_sharedCacheSettings.Enabled)
            {
                return false;
            }

            try
            {
                // Checked on every call, so a cache folder that vanishes or becomes unreachable
                // switches new uploads to cloud-only. Access errors count as an absent folder.
                if (!Directory.Exists(_sharedCacheSettings.CachePath))
                {
                    return false;
                }
            }
            catch(Exception)
            {
                return false;
            }

            return true;
        }
    }
}
