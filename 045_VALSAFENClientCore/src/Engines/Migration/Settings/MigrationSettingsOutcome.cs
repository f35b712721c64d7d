/*
 * Four results of a settings collection: Written, Unchanged, NothingToCollect or Failed.
 */
namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
    public enum MigrationSettingsOutcome { Written, Unchanged, NothingToCollect, Failed }
}
