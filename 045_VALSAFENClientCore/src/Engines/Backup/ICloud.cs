/*
 * A disposable uploader bound to a backup session. It protects fingerprints, with or without
 * waiting for pending uploads, tracks locked data units, skips units and exposes the metadata
 * cloud.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public interface ICloud : IDisposable
    {
        IBackupSession Session { get; }

        /// <summary>
        /// uploadOnlyUnique defaults to true, and both Protect forms return a bool.
        /// </summary>
        bool Protect(IReadOnlyCollection<Fingerprint> fingerprints, bool uploadOnlyUnique = true);

        bool ProtectAndWaitForPendingUploads(IReadOnlyCollection<Fingerprint> fingerprints);

        IReadOnlyCollection<DataUnit> GetLockedDataUnits();

        void ClearLockedDataUnits();

        void WaitForPendingUploads();

        void Skip(DataUnit dataUnit, bool force = false);

        IMetaDataCloud MetaDataCloud { get; }
    }
}
