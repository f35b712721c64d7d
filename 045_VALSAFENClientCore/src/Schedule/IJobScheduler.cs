
namespace VALSAFEN.Client.Core.Schedule
{
    /// <summary>
    /// Manages the one scheduled backup job.
    /// </summary>
    public interface IJobScheduler
    {
        CalendarTrigger GetBackupJob();
        void SetBackupJob(CalendarTrigger trigger);
        void DeleteBackupJob();
    }
}
