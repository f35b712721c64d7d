using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
using BackupType = VALSAFEN.Contracts.BackupServer.RDSS.BackupType;

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Transfer
{
    /// <summary>
    /// One local file zipped and encrypted into an S3 object named cloudFileName under
    /// uploadPhysicalPath (CloudFileBase does the work, as GcpCloudFile does for GCP).
    /// </summary>
    public class S3CloudFile : CloudFileBase
    {
        public S3CloudFile(DataUnit localFile, string cloudFileName, string uploadPhysicalPath, IEncKey encKey,
            IFingerprintCalculator fingerprintCalculator, IUploadCombinedStreamFactory uploadCombinedStreamFactory, BackupType backupType)
            : base(localFile, cloudFileName, uploadPhysicalPath, encKey, backupType)
        {
        }
    }
}
