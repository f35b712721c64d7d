/*
 * Command names written first on the updater process's command line.
 */
namespace Updater.Shared
{
    public enum UpdaterCommands
    {
        HasUpdate,
        CheckAndUpdate
    }
}
