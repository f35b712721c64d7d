using System;

namespace VALSAFEN.Integration.Scheduler2
{
    /// <summary>
    /// Represents the exception that occured during using Scheduler
    /// </summary>
    public class SchedulerException : Exception
    {
        /// <summary>
        /// Keeps the underlying failure as InnerException for diagnostics.
        /// </summary>
        public SchedulerException(string message, Exception innerException)
            :base(message, innerException)
        {
        }

        public SchedulerException(string message)
            :base(message)
        {
        }
    }
}
