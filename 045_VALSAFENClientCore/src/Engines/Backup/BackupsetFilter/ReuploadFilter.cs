/*
 * Accepts every file, folder and unit and returns a null description, so this filter never
 * excludes anything from a backup.
 */
using VALSAFEN.Client.Core.Engines.Domain;

// ReSharper disable CheckNamespace
namespace VALSAFEN.Client.Core.Engines.Backup.BackupsetFilter
// ReSharper restore CheckNamespace
{
    public class ReuploadFilter : IBackupsetFilter
    {
        public string Description()
        {
            return null;
        }

        public bool CanBackupFile(string path)
        {
            return true;
        }

        public bool CanBackupFolder(string path)
        {
            return true;
        }

        public bool CanBackupUnit(DataUnit file)
        {
            return true;
        }
    }
}
