using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Domain;

namespace DorbeVex.Client.Library.Core.Backup
{
    /// <summary>
    /// A cloud provider for online backup.
    /// </summary>
    public interface ICloud : IDisposable
    {
        /// <summary>
        /// The session that supplied this cloud.
        /// </summary>
        IBackupSession Session { get; }

        /// <summary>
        /// Protect files
        /// </summary>
        /// <param name="fingerprints">files fingerprints</param>
        /// <param name="uploadOnlyUnique">true: upload only unique files, false: upload all files</param>
        bool Protect(IReadOnlyCollection<Fingerprint> fingerprints, bool uploadOnlyUnique = true);

        /// <summary>
        /// Protect files without deferring of opened units, waits for all uploads finish before return 
        /// </summary>
        bool ProtectAndWaitForPendingUploads(IReadOnlyCollection<Fingerprint> fingerprints);

        /// <summary>
        /// Returns locked fingerprints that are locked when BackupTerminationToken becomes set and waits for pending uploads. 
        /// <see cref="IBackupSession.ResetCancellationToken"/>
        /// </summary>
        IReadOnlyCollection<DataUnit> GetLockedDataUnits();

        /// <summary>
        /// Removes locked units from the next backup session cloud.
        /// </summary>
        void ClearLockedDataUnits();

        /// <summary>
        /// Waits for all pending uploads finished
        /// </summary>
        void WaitForPendingUploads();

        /// <summary>
        /// Do not upload this unit, just remember/update in cache
        /// </summary>
        /// <param name="dataUnit"></param>
        /// <param name="force">Update fileFolderId in cache even if current counter is greater</param>
        void Skip(DataUnit dataUnit, bool force = false);

        /// <summary>
        /// Gets or sets the MetaDataCloud
        /// </summary> 
        IMetaDataCloud MetaDataCloud { get; }        
    }
}
