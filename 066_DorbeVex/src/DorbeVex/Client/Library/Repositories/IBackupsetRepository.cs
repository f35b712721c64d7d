/*
 * Persistence for backup sets keyed by user name and BackupOption: load units together with their
 * Fileset, load the Fileset alone, delete, insert items, rewrite a full path, and list the
 * included or excluded paths.
 */
namespace DorbeVex.Client.Library.Repositories
{
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;
    using DorbeVex.Client.Library.Core.FileSet;
    using System.Collections.Generic;

    public interface IBackupsetRepository
    {
        IReadOnlyCollection<DataUnit> LoadUnits( string userName, BackupOption backupOption, out Fileset fileset );

        Fileset LoadFileset(string userName, BackupOption backupOption);

        void Delete( string userName, BackupOption backupOption );
        void Insert( string userName, IReadOnlyCollection<BackupsetRepositoryItem> items );

        void Update( string oldFullPath, string fullPath );
        /// <summary>
        /// The exceptBackupOption parameter defaults to BackupOption.None, so callers that omit it
        /// pass None.
        /// </summary>
        IReadOnlyCollection<string> GetPaths( string userName, BackupOption backupOption, BackupOption exceptBackupOption = BackupOption.None );
        IReadOnlyCollection<string> GetExcludedPaths( string userName, BackupOption backupOption );
    }
}
