namespace VALSAFEN.Client.Core.Domain
{
    /// <summary>
    /// Decides which data units the backup set may include.
    /// </summary>
    public interface IBackupsetFilter
    {
        string Description();
        /// <summary>
        /// Returning false leaves the unit out of the backup.
        /// </summary>
        bool CanBackupUnit(DataUnit file);
    }
}
