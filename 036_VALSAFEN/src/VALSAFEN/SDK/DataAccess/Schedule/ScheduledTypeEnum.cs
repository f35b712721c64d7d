namespace VALSAFEN.SDK.DataAccess.Schedule
{
    /// <summary>
    /// The schedule kinds stored in BackupSchedule.ScheduleTypeId.
    /// </summary>
    public enum ScheduledTypeEnum
    {
        Hourly = 1,
        Daily = 2,
        Weekly = 3,
        Monthly = 4
    }
}
