using VALSAFEN.Client.Core.Products.Domain.Scheduling;
using VALSAFEN.Client.Core.Schedule.TaskScheduler;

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
