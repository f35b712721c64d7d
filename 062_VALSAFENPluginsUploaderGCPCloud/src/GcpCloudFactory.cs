/*
 * Builds the GCP cloud for a backup session: Create makes a package factory from the session and
 * passes it, with the metadata cloud and the optional cancellation, to a new GcpCloud.
 */
using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Plugins.Uploader.GCPCloud.Transfer.Packaging;

namespace VALSAFEN.Plugins.Uploader.GCPCloud
{
    public class GcpCloudFactory : ICloudFactory
    {
        public string Name => "GCP";

        public ICloud Create(IBackupSession session, IMetaDataCloud metaDataCloud, ICancellation cancellation = null)
        {
            var packageFactory = new GcpCloudPackageFactory(session);
            return new GcpCloud(session, metaDataCloud, packageFactory, cancellation);
        }
    }
}
