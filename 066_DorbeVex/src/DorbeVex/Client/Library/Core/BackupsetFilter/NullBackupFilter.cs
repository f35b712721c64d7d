// ReSharper disable once CheckNamespace
namespace DorbeVex.Client.Library.Core.BackupsetFilter
{
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;

    /// <summary>
    /// Accepts every folder and every data unit and returns a null description, so this filter
    /// leaves the backup set unfiltered.
    /// </summary>
    public class NullBackupFilter: IBackupsetFilter
    {
        public string Description()
        {
            return null;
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
