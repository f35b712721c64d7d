/*
 * Scales the user's throttling setting by 1024/8 to get bytes per second.
 */
using VALSAFEN.Client.Core;

public static class IUserSettingsExt {
    public static long SpeedThrottlingBytesPerSecond(this IUserSettings userSettings) {
        // Example: 8 gives 8*1024/8 = 1024; the long cast drops any fraction.
        return (long)(userSettings.SpeedThrottlingKbPerSecond * 1024L / 8d);
    }
}
