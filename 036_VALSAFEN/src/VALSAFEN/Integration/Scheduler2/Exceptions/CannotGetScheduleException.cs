using System;
using VALSAFEN.Integration.Scheduler2.Properties;

namespace VALSAFEN.Integration.Scheduler2.Exceptions
{
    /// <summary>
    /// A schedule could not be read from, or written to, the service; the cause is the inner exception.
    /// </summary>
    public class CannotGetScheduleException : SchedulerException
    {
        public CannotGetScheduleException(Exception innerException)
            : base(Resources.BackupSchedulerEngineWithSDK_CannotGetSchedule, innerException)
        {
        }
    }
}
