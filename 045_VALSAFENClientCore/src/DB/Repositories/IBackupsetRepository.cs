/*
 * Persists a user's backup set as rows keyed by user name and BackupOption. The set can be loaded
 * either as data units together with their Fileset or as the Fileset alone.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Backup.FileSet;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public interface IBackupsetRepository
    {
        /// <summary>
        /// Returns the units and also hands back the matching Fileset through the out parameter, so
        /// a separate LoadFileset call is not needed.
        /// </summary>
        IReadOnlyCollection<DataUnit> LoadUnits(string userName, BackupOption backupOption, out Fileset fileset);

        Fileset LoadFileset(string userName, BackupOption backupOption);

        void Delete(string userName, BackupOption backupOption);

        void Insert(string userName, IReadOnlyCollection<BackupsetRepositoryItem> items);

        void Update(string oldFullPath, string fullPath);

        /// <summary>
        /// exceptBackupOption is optional and defaults to BackupOption.None when the caller omits
        /// it.
        /// </summary>
        IReadOnlyCollection<string> GetPaths(string userName, BackupOption backupOption,
            BackupOption exceptBackupOption = BackupOption.None);

        IReadOnlyCollection<string> GetExcludedPaths(string userName, BackupOption backupOption);
    }
}
