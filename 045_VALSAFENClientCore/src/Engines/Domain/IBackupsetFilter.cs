/*
 * Filter that decides which data units may enter a backup set, with a human-readable description.
 */
namespace VALSAFEN.Client.Core.Engines.Domain
{
    public interface IBackupsetFilter
    {
        string Description();
        bool CanBackupUnit(DataUnit file);
    }
}
