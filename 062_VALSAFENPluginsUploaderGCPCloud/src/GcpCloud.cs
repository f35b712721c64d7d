using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using VALSAFEN.Client.Core.Engines.Backup;
using DorbeVex.ObraLio.Transfer;
using VALSAFEN.Plugins.Uploader.Core;
using VALSAFEN.Plugins.Uploader.Core.Transfer.ChunkedStream;
using VALSAFEN.Plugins.Uploader.GCPCloud.Transfer;
using VALSAFEN.Plugins.Uploader.GCPCloud.Transfer.Packaging;

namespace VALSAFEN.Plugins.Uploader.GCPCloud
{
    public class GcpCloud : CoreCloud
    {
        /// <summary>
        /// Shared by every GcpCloud instance and sized at 256 KB per buffer; an instance's Dispose
        /// only drops the cached buffers, so other clouds in the same process keep a whole factory.
        /// </summary>
        public static readonly DataBufferFactory DataBufferFactory = new DataBufferFactory(256 * 1024);
        public const int MaxPackageFilesCount = 100;

        public GcpCloud(IBackupSession session, IMetaDataCloud metaDataCloud, ICloudPackageFactory cloudPackageFactory, ICancellation cancellation)
            : base(session, metaDataCloud, cancellation)
        {
            CloudPackageFactory = Guard.AgainstNull(cloudPackageFactory, nameof(cloudPackageFactory));
            // Packages are capped both by the session batcher ceiling and by at most
            // MaxPackageFilesCount files.
            PackageBuilder = new OnlineBackupPackageBuilder(session.Batcher.Ceiling, MaxPackageFilesCount);
        }

        public override ICloudPackageBuilder PackageBuilder { get; }
        public override ICloudPackageFactory CloudPackageFactory { get; }

        public override void WaitForPendingUploads()
        {
            // do nothing here
        }

        protected override void FailOver(bool failOverEnabled, List<UploadPackageTaskData> uploadTasks, Queue<ICloudPackage> notProperlyUploadPackages)
        {
            // transfer management failover not actual
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Only the managed dispose path releases the package factory and buffers; the
            // finalizer path stops after the base cleanup.
            if (!disposing) { return; }
            ((IDisposable)CloudPackageFactory).Dispose();
            DataBufferFactory.ClearCache();
        }
    }
}
