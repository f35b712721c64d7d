/*
 * Builds S3CloudPackage instances for one backup session. Every package it creates shares the same
 * size-limit calculator, direct-URL provider and combined-stream factory. Any dependency not
 * passed in is created in the constructor from the session and global configuration, and Dispose
 * releases the shared calculator.
 */
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Plugins.Uploader.GCPCloud.Transfer;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;
using VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.Calculators;
using System;
using System.Collections.Generic;
using StorageType = VALSAFEN.Contracts.Pelnotia.UserAccount.StorageType;

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.Packaging
{
    public sealed class S3CloudPackageFactory : ICloudPackageFactory, IDisposable
    {
        public S3CloudPackageFactory(IBackupSession session, IUploadSizeLimitCalculator uploadSizeLimitCalculator = null,
            IDirectUrlProvider directUrlProvider = null, IUploadCombinedStreamFactory uploadCombinedStreamFactory = null)
        {
            Session = Guard.AgainstNull(session, "session");
            UploadSizeLimitCalculator = uploadSizeLimitCalculator ?? CreateUploadSizeLimitCalculator(session);
            DirectUrlProvider = directUrlProvider ?? new DirectUrlProvider(session);
            UploadCombinedStreamFactory = uploadCombinedStreamFactory
                ?? new UploadCombinedStreamFactory(new NoMercyFailResolver(), Config.Instance.SharedCacheSettings);
        }

        public IUploadCombinedStreamFactory UploadCombinedStreamFactory { get; }
        public IUploadSizeLimitCalculator UploadSizeLimitCalculator { get; }
        public IDirectUrlProvider DirectUrlProvider { get; }
        public IBackupSession Session { get; }

        private static IUploadSizeLimitCalculator CreateUploadSizeLimitCalculator(IBackupSession session)
        {
            // AWS sessions get the AWS-specific calculator; every other storage type gets the
            // generic one. Both receive the same three numeric arguments.
            if (session.Account.StorageType == StorageType.AWS)
            {
                return new AwsUploadSizeLimitCalculator(5000, 15000, 300000);
            }

            return new UploadSizeLimitCalculator(5000, 15000, 300000);
        }

        /// <summary>
        /// Each call wraps the given units in a new package that reuses this factory's
        /// dependencies.
        /// </summary>
        public ICloudPackage New(IReadOnlyCollection<DataUnit> units)
        {
            return new S3CloudPackage(units, DirectUrlProvider, UploadSizeLimitCalculator, Session, UploadCombinedStreamFactory);
        }

        /// <summary>
        /// Disposes the calculator even when the caller supplied it. Packages created earlier share
        /// this calculator, so they should not upload after the factory is disposed.
        /// </summary>
        public void Dispose()
        {
            UploadSizeLimitCalculator.Dispose();
        }
    }
}
