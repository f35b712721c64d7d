using System.Collections.Generic;
using VALSAFEN.Client.Core.Domain.FileSet.Mac;

namespace VALSAFEN.Client.Core.DB.Repositories.Mac
{
    /// <summary>
    /// Stores the records that make up the backup set.
    /// </summary>
    public interface IBackupsetRepository
    {
        void Add(FileFolderRecord record);
        void Remove(FileFolderRecord record);
        void Update(FileFolderRecord record);

        /// <summary>
        /// Returns a new list of the stored backup set records.
        /// </summary>
        List<FileFolderRecord> LoadBackupset();
    }
}
