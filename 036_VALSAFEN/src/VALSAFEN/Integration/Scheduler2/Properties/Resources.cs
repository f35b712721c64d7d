// The named strings of VALSAFEN.Integration.Scheduler2 (schedule descriptions and the scheduler's
// error text), read from Resources.resx, embedded as VALSAFEN.Integration.Scheduler2.Properties.Resources.
using System.Globalization;
using System.Resources;

namespace VALSAFEN.Integration.Scheduler2.Properties
{
    internal static class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("VALSAFEN.Integration.Scheduler2.Properties.Resources", typeof(Resources).Assembly));

        internal static CultureInfo Culture { get; set; }

        internal static string BackupSchedulerEngineWithSDK_CannotGetSchedule => ResourceManager.GetString("BackupSchedulerEngineWithSDK_CannotGetSchedule", Culture);
        internal static string TaskTime_ProtectDaily => ResourceManager.GetString("TaskTime_ProtectDaily", Culture);
        internal static string TaskTime_ProtectDailyEx => ResourceManager.GetString("TaskTime_ProtectDailyEx", Culture);
        internal static string TaskTime_ProtectHourly => ResourceManager.GetString("TaskTime_ProtectHourly", Culture);
        internal static string TaskTime_ProtectMonthly => ResourceManager.GetString("TaskTime_ProtectMonthly", Culture);
        internal static string TaskTime_ProtectOnce => ResourceManager.GetString("TaskTime_ProtectOnce", Culture);
        internal static string TaskTime_ProtectWeekly => ResourceManager.GetString("TaskTime_ProtectWeekly", Culture);
    }
}
