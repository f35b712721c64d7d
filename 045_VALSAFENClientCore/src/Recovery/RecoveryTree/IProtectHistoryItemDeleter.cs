/*
 * Declares the removal of a protect history item by sysname and path.
 */
namespace VALSAFEN.Client.Core.Recovery.RecoveryTree
{
    public interface IProtectHistoryItemDeleter
    {
        void DeleteProtectedHistoryItem(string sysname, string path);
    }
}
