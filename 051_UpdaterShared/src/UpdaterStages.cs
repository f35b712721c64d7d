/*
 * Progress stages; each maps to resource key "UpdaterStages_<name>".
 */
namespace Updater.Shared
{
    public enum UpdaterStages
    {
        CheckingVersion,
        UpdateStarted,
        Downloading,
        ApplyingUpdate
    }
}
