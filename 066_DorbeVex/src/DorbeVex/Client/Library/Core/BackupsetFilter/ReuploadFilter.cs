// ReSharper disable once CheckNamespace
namespace DorbeVex.Client.Library.Core.BackupsetFilter
{
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;

    /// <summary>
    /// Accepts every file path, folder and data unit and returns a null description. Unlike
    /// NullBackupFilter, it also defines CanBackupFile.
    /// </summary>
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
