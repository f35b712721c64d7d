/*
 * Lists the two commands a caller can send to the updater.
 */
namespace Updater.Shared
{
    public enum UpdaterCommands
    {
        HasUpdate,
        CheckAndUpdate
    }
}
