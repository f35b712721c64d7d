/*
 * The entry point to the protect database. It writes records or fingerprints in batches, loads and
 * stores a CloudDeletedFileInfo config, counts files, and opens the specialised readers, writers
 * and the cleaner.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Items;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces
{
    public interface IProtectRepository
    {
        void Write(IReadOnlyCollection<IProtectRecord> records);

        void Write(IReadOnlyCollection<Fingerprint> fingerprints);

        /// <summary>
        /// Each of the five Open methods returns an IDisposable object, so callers should dispose
        /// what they open.
        /// </summary>
        IProtectRepositoryReader OpenReader();

        IProtectRepositoryWriter OpenWriter();

        CloudDeletedFileInfo LoadProtectedDbConfig();

        void StoreProtectedDbConfig(CloudDeletedFileInfo config);

        IFingerprintReader OpenFingerprintReader();

        IFingerprintWriter OpenFingerprintWriter();

        IProtectRepositoryCleaner OpenCleaner();

        long GetFilesCount();
    }
}
