using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using VALSAFEN.Client.Core.Engines.Backup;
using DorbeVex.ObraLio.Transfer;
using VALSAFEN.Plugins.Uploader.Core;
using VALSAFEN.Plugins.Uploader.Core.Transfer.ChunkedStream;

namespace VALSAFEN.Plugins.Uploader.S3Cloud
{
    /// <summary>
    /// The S3 cloud (AWS and Wasabi storage): packages of at most MaxPackageFilesCount files,
    /// each file uploaded by the S3 package factory's packages.
    /// </summary>
    public class S3Cloud : CoreCloud
    {
        /// <summary>
        /// The buffers of the AWS transport streams (whole objects and multipart parts).
        /// </summary>
        public static readonly DataBufferFactory DataBufferFactory = new DataBufferFactory(256 * 1024);
        public const int MaxPackageFilesCount = 100;

        public S3Cloud(IBackupSession session, IMetaDataCloud metaDataCloud, ICloudPackageFactory cloudPackageFactory, ICancellation cancellation)
            : base(session, metaDataCloud, cancellation)
        {
            CloudPackageFactory = Guard.AgainstNull(cloudPackageFactory, nameof(cloudPackageFactory));
            PackageBuilder = new OnlineBackupPackageBuilder(session.Batcher.Ceiling, MaxPackageFilesCount);
        }

        public override ICloudPackageBuilder PackageBuilder { get; }
        public override ICloudPackageFactory CloudPackageFactory { get; }

        public override void WaitForPendingUploads()
        {
        }

        protected override void FailOver(bool failOverEnabled, List<UploadPackageTaskData> uploadTasks, Queue<ICloudPackage> notProperlyUploadPackages)
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing) { return; }
            ((IDisposable)CloudPackageFactory).Dispose();
        }
    }
}
