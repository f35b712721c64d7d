/*
 * Upload stream that sends the encrypted zip to the cloud and to a temp file at the same time,
 * then promotes that temp file into the shared cache or removes it. GetWriteStream fans each write
 * out through a MirrorStream. Dispose closes the base chain and then the temp file.
 * ProtectCompleted then either moves the temp file to a path derived from the data unit's
 * fingerprint hash or deletes it. A cancellation seen during Dispose triggers the delete path
 * directly.
 */
using System;
using Alphaleonis.Win32.Filesystem;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.SharedCache;
using VALSAFEN.Client.Core.Settings;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public class UploadToCloudAndSharedCacheStream : UploadCombinedStreamBase
    {
        private readonly SharedCacheSettings _sharedCacheSettings;
        private readonly string _tempFilePath;
        private System.IO.FileStream _tempFileStream;

        public Account Account { get; }

        public UploadToCloudAndSharedCacheStream(
            Account account,
            DataUnit dataUnit,
            string cloudFileName,
            ZipLevelResolver zipLevelResolver,
            IEncKey encKey,
            IUploadStream targetCloudStream,
            long sourceFileSize,
            SharedCacheSettings sharedCacheSettings,
            ICancellation cancel)
            : base(
                dataUnit,
                cloudFileName,
                zipLevelResolver,
                encKey,
                targetCloudStream,
                sourceFileSize,
                cancel)
        {
            Account = Guard.AgainstNull(account, nameof(account));
            _sharedCacheSettings = sharedCacheSettings;
            // The temp path stays null when caching is off or no temp folder is configured.
            if (_sharedCacheSettings.Enabled && !string.IsNullOrEmpty(_sharedCacheSettings.TempPath))
            {
                _tempFilePath = PathTool.GetSharedCacheTempFilePath(Account, _sharedCacheSettings);
            }
        }

        public override System.IO.Stream GetWriteStream()
        {
            var result = new MirrorStream();

            try
            {
                // The cloud sink is added first. The temp file is created fresh on each call, and
                // File.Create truncates any file left at that path.
                result.AddSubStream(TargetCloudStream.AsDelegatingStream, false);

                if (_sharedCacheSettings.Enabled)
                {
                    _tempFileStream = File.Create(_tempFilePath);
                    result.AddSubStream(_tempFileStream, true);
                }

                return result;
            }
            catch (Exception)
            {
                // Any failure while building the mirror, such as an unusable temp path, drops the
                // shared-cache copy and uploads straight to the cloud.
                result.Dispose();
                return TargetCloudStream.AsDelegatingStream;
            }
        }

        /// <summary>
        /// The final location depends on the account, the given hash and the settings.
        /// </summary>
        public string GetSharedCacheFileFinalPath(string originalContentHash)
        {
            return PathTool.GetSharedCacheFileFinalPath(Account, originalContentHash, _sharedCacheSettings);
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose/Finalize pattern implemented like described in
            // https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            // Closed after the base chain, so every encrypted byte, including the final cipher
            // block, is in the temp file before it can be moved.
            _tempFileStream?.Close(); // Dispose & Sync

            // After a cancellation the partial temp file is deleted here, rather than waiting for
            // a caller to report the outcome.
            if (Cancel != null && Cancel.IsCanceled())
            {
                ProtectCompleted(false);
            }
        }

        public override void ProtectCompleted(bool isProtected)
        {
            base.ProtectCompleted(isProtected);

            if (isProtected)
            {
                // The cache file is keyed by the data unit's fingerprint hash, so units with the
                // same hash share one cache file.
                var finalPath = GetSharedCacheFileFinalPath(DataUnit.Fingerprint.Hash);

                // Try to move the SharedCache temp file to its final place
                try
                {
                    if (_sharedCacheSettings.CreatePath)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(finalPath));
                    }

                    // A file already at the final path is kept and the new temp copy is discarded,
                    // so a duplicate never overwrites the cached file.
                    if (File.Exists(finalPath))
                    {
                        File.Delete(_tempFilePath);
                    }
                    else
                    {
                        File.Move(_tempFilePath, finalPath);
                    }
                }
                catch (Exception e)
                {
                    // Failures are only logged at debug level, and the temp file may remain
                    // behind.
                    Log.Debug($"Cannot move the SharedCache temp file '{_tempFilePath}' to final destination '{finalPath}'.", e);
                }
            }
            else
            {
                // Try to delete the SharedCache temp file
                try
                {
                    // Deletion errors are ignored.
                    File.Delete(_tempFilePath);
                }
                catch
                {
                }
            }
        }
    }
}
