/*
 * Contract for building the upload stream chain for one data unit. Implementations choose the
 * concrete stream type and expose the resolver that collects shared-cache backup results.
 */
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Secure;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public interface IUploadCombinedStreamFactory
    {
        /// <summary>
        /// The returned object must be disposed once all content is written, so that its
        /// compression and encryption layers flush into the cloud stream.
        /// </summary>
        UploadCombinedStreamBase CreateUploadStream(
            Account account,
            DataUnit dataUnit,
            string cloudFileName,
            ZipLevelResolver zipLevelResolver,
            IEncKey encKey,
            IUploadStream targetCloudStream,
            long sourceFileSize,
            ICancellation cancel);

        ISharedCacheBackupFailResolver FailResolver { get; }
    }
}
