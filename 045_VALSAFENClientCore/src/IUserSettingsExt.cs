/*
 * Derives a bytes-per-second throttling limit from user settings.
 */
namespace VALSAFEN.Client.Core
{
    public static class IUserSettingsExt
    {
        // returns byte / sec
        public static long SpeedThrottlingBytesPerSecond(this IUserSettings userSettings)
        {
            // For example 80 becomes 80 * 1024 / 8 = 10240; the cast drops any fraction.
            return (long)((userSettings.SpeedThrottlingKbPerSecond * 1024L) / 8.0);
        }
    }
}
