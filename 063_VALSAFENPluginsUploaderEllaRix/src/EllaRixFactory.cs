/*
 * Creates the EllaRix cloud registered under the name "EVSATO", wiring the session into a
 * Transfer.CloudPackageFactory and an OnlineBackupPackageBuilder.
 */
using VALSAFEN.Client.Core.Engines.Backup;
using DorbeVex.ObraLio.Transfer;
using VALSAFEN.Client.Core.Engines;
using ICancellation = VALSAFEN.Client.Core.ICancellation;

namespace VALSAFEN.Plugins.Uploader.EllaRix
{
    /// <summary>
    /// Factory to instantiate EVSATO cloud implementation.
    /// </summary>
    public class EllaRixFactory : ICloudFactory
    {
        /// <summary>
        /// Passed to OnlineBackupPackageBuilder together with the session batcher's Ceiling.
        /// </summary>
        private const int MaxFilesInPackage = 1000;

        /// <summary>
        /// See <see cref="T:VALSAFEN.Client.Core.Engines.Backup.ICloudFactory" />.
        /// </summary>
        public string Name => "EVSATO";

        /// <summary>
        /// See <see cref="T:VALSAFEN.Client.Core.Engines.Backup.ICloudFactory" />.
        /// </summary>
        public ICloud Create(
            IBackupSession session,
            IMetaDataCloud metaDataCloud,
            ICancellation cancellation = null)
        {
            // Each call builds a new cloud with its own fresh package factory and package builder.
            return new EllaRix(
                session,
                metaDataCloud,
                new Transfer.CloudPackageFactory(session),
                new OnlineBackupPackageBuilder(
                    session.Batcher.Ceiling,
                    MaxFilesInPackage),
                cancellation);
        }
    }
}
