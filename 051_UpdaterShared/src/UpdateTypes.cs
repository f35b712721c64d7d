/*
 * Update policies passed as text to the updater's version check.
 */
namespace Updater.Shared
{
    public enum UpdateTypes
    {
        Notify,
        AutoUpdateIfAllowedForAccount,
        ForceAutoUpdate
    }
}
