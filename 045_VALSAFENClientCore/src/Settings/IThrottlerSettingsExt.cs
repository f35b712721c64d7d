namespace VALSAFEN.Client.Core.Settings
{
    public static class IThrottlerSettingsExt
    {
        /// <summary>
        /// Example: 800 gives 800 * 1024 / 8 = 102400 bytes per second; fractions are truncated by
        /// the cast.
        /// </summary>
        public static long SpeedThrottlingBytesPerSecond(this IThrottlerSettings throttlerSettings)
        {
            // Convert speed setting from kb/s to Bytes per second.
            return (long)(throttlerSettings.SpeedThrottlingKbPerSecond * 1024 / 8d);

        }
    }
}
