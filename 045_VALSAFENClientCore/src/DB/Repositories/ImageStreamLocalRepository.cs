using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    /// <summary>
    /// The ImageStream folders kept in the local backupset table (rows marked IsImagestream), which
    /// ImageStreamRepository falls back to when the web service holds none. Local rows carry only
    /// the path, so their units have no FolderId.
    /// </summary>
    public class ImageStreamLocalRepository : IImageStreamLocalRepository
    {
        private readonly IBackupsetRepository backupsetRepository;

        public ImageStreamLocalRepository(IBackupsetRepository backupsetRepository = null)
        {
            this.backupsetRepository = backupsetRepository ?? new BackupsetRepository();
        }

        public List<ImageStreamFolderUnit> Load(string username)
        {
            return backupsetRepository.GetPaths(username, BackupOption.IsImagestream)
                .Select(path => new ImageStreamFolderUnit(path))
                .ToList();
        }

        public bool HasBackupset(string username, string folderId = "")
        {
            if (string.IsNullOrEmpty(folderId))
                return backupsetRepository.GetPaths(username, BackupOption.IsImagestream).Count > 0;

            return Load(username).Any(folder => folder.FolderId == folderId);
        }

        public void Delete(string username)
        {
            backupsetRepository.Delete(username, BackupOption.IsImagestream);
        }
    }
}
