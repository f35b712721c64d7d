/*
 * Local store of image stream folder units per user: load, check for a backup set (optionally by
 * folder id), and delete.
 */
namespace DorbeVex.Client.Library.Repositories
{
    using DorbeVex.Client.Library.Core.Backup;
    using System.Collections.Generic;
    using VALSAFEN.Client.Core.Engines.Backup;

    public interface IImageStreamLocalRepository
    {
        List<ImageStreamFolderUnit> Load( string username );

        bool HasBackupset( string username, string folderId = "" );

        void Delete( string username );
    }
    
}
