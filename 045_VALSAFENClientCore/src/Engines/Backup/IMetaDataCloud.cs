/*
 * The metadata side of cloud upload. It exposes the cache, cancellation and session, filters units
 * before upload, and protects fingerprints by hash, returning a collection.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Backup.Caching;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface IMetaDataCloud
    {
        ICache Cache { get; }

        ICancellation Cancellation { get; }

        IBackupSession Session { get; }

        /// <summary>
        /// addUnchanged defaults to true. The fingerprint calculator and cloud come in as arguments
        /// rather than being held by the object.
        /// </summary>
        IReadOnlyCollection<DataUnit> Exclude(IReadOnlyCollection<DataUnit> units,
            ICloudFingerprintCalculator cloudFingerprintCalculator, ICloud cloud, bool addUnchanged = true);

        IReadOnlyCollection<Fingerprint> ProtectByHash(IReadOnlyCollection<Fingerprint> fingerprints);
    }
}
