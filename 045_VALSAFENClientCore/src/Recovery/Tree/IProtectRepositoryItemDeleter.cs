namespace VALSAFEN.Client.Core.Recovery.Tree
{
    /// <summary>
    /// Removes an item from the protect repository.
    /// </summary>
    public interface IProtectRepositoryItemDeleter
    {
        /// <summary>
        /// The item is found by system name and path.
        /// </summary>
        void DeleteProtectRepositoryItem(string sysname, string path);
    }
}
