/*
 * A local store of a user's ImageStream folder units, keyed only by username. In HasBackupset,
 * folderId defaults to the empty string.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.Engines.Backup;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public interface IImageStreamLocalRepository
    {
        List<ImageStreamFolderUnit> Load(string username);

        bool HasBackupset(string username, string folderId = "");

        void Delete(string username);
    }
}
