using System.Collections.Generic;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.Client.Library.Core.Backup
{
    /// <summary>
    /// Compares units against the local cache before upload.
    /// </summary>
    public interface IMetaDataCloud
    {
        /// <summary>
        /// Gets the cache.
        /// </summary>
        ICache Cache { get; }
        
        ICancellation Cancellation { get; }

        /// <summary>
        /// Synchronises input file list with cache database and returns a list of files which will have to be backed out.
        /// This is fast, local only method.
        /// </summary>
        /// <param name="units">A list of files to be synchronized with the cache.</param>
        /// <param name="cloudFingerprintCalculator">fingerprint calculator</param>
        /// <param name="cloud">cloud</param>
        /// <param name="addUnchanged">changed or not changed unit.</param>
        /// <returns>An array of files which will have to be backed out, or null.</returns>
        /// <remarks>Stops adding locked fingerprints after BackupTerminationToken set</remarks>
        IReadOnlyCollection<DataUnit> Exclude(IReadOnlyCollection<DataUnit> units,
            ICloudFingerprintCalculator cloudFingerprintCalculator, ICloud cloud, bool addUnchanged = true);

        /// <summary>
        /// Protects files whose content is already stored, found by hash; returns the fingerprints
        /// that were handled.
        /// </summary>
        IReadOnlyCollection<Fingerprint> ProtectByHash(IReadOnlyCollection<Fingerprint> fingerprints);

        /// <summary>
        /// The session this metadata cloud works for.
        /// </summary>
        IBackupSession Session { get; }
    }
}
