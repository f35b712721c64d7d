using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.Packaging;
using StorageType = VALSAFEN.Contracts.Pelnotia.UserAccount.StorageType;

namespace VALSAFEN.Plugins.Uploader.S3Cloud
{
    /// <summary>
    /// The S3 plug-in for accounts stored on AWS; S3CloudPackage picks the transport by the
    /// account's storage type.
    /// </summary>
    public class S3CloudFactory : ICloudFactory
    {
        public virtual string Name => nameof(StorageType.AWS);

        public ICloud Create(IBackupSession session, IMetaDataCloud metaDataCloud, ICancellation cancellation = null)
        {
            return new S3Cloud(session, metaDataCloud, new S3CloudPackageFactory(session), cancellation);
        }
    }

    /// <summary>
    /// The S3 plug-in for accounts stored on Wasabi.
    /// </summary>
    public sealed class WasabiCloudFactory : S3CloudFactory
    {
        public override string Name => nameof(StorageType.Wasabi);
    }
}
