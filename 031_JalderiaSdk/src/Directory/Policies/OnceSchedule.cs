/*
 * Defines a one-time schedule, built with the Once period, whose start time is read and written
 * under the Latch lock.
 */
namespace Jalderia.Sdk.Directory.Policies
{
    using System;

    using Jalderia.Common;

    public class OnceSchedule : Schedule
    {
        public OnceSchedule()
            : base(JalderiaSchedulePeriod.Once)
        {
        }

        public DateTime StartTime
        {
            get
            {
                lock (this.Latch)
                {
                    return this.ScheduleRule.startTime;
                }
            }

            set
            {
                lock (this.Latch)
                {
                    this.scheduleRule.startTime = value;
                    // Marks the schedule dirty on every assignment, even when the new value equals
                    // the old one.
                    this.IsDirty = true;
                }
            }
        }
    }
}
