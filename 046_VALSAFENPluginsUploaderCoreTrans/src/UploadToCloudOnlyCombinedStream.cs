/*
 * Upload stream for the cloud-only case. The base class's zip and encryption chain writes straight
 * into the target cloud stream, with no extra copy and no work when protection completes.
 */
using System.IO;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Plugins.Uploader.Core.Transfer
{
    public class UploadToCloudOnlyCombinedStream : UploadCombinedStreamBase
    {
        public UploadToCloudOnlyCombinedStream(
            DataUnit dataUnit,
            string cloudFileName,
            ZipLevelResolver zipLevelResolver,
            IEncKey encKey,
            IUploadStream targetCloudStream,
            long sourceFileSize,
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

        }

        /// <summary>
        /// Returns the target's delegating stream itself, so the chain's ciphertext goes to the
        /// cloud and nowhere else.
        /// </summary>
        public override Stream GetWriteStream()
        {
            return TargetCloudStream.AsDelegatingStream;
        }
    }
}
