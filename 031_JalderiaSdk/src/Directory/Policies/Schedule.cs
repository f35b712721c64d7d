using System;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Base class for policies Schedule.
    /// </summary>
    public abstract class Schedule
    {
        /// <summary>
        /// Internal structure that represents schedule. This class provide adapter between JALDERIA and managed code.
        /// </summary>
        protected JalderiaScheduleRule scheduleRule;

        /// <summary>
        /// Latch for synchronization.
        /// </summary>
        protected readonly object Latch = new object();

        /// <summary>
        /// A new schedule starts dirty so it is sent on the first sync even if nothing is changed.
        /// </summary>
        private bool isDirty = true;

        internal Schedule(JalderiaSchedulePeriod period)
        {
            this.scheduleRule = new JalderiaScheduleRule
                                    {
                                        period = period,
                                    };
        }

        /// <summary>
        /// Schedule repeat interval.
        /// </summary>
        public ScheduleRepeat Repeat
        {
            get
            {
                lock (Latch)
                    return new ScheduleRepeat { Interval = this.scheduleRule.repetitiveSpan, Duration = this.scheduleRule.duration };
            }
            set
            {
                // Checked before taking the lock; equal interval and duration are rejected too,
                // e.g. 30 min repeating for 30 min.
                if (value.Interval >= value.Duration)
                    throw new ArgumentException(string.Format("repeat interval must be less than repeat duration, interval:{0}, duration:{1}", value.Interval, value.Duration));

                lock (Latch)
                {
                    this.scheduleRule.repetitiveSpan = value.Interval;
                    this.scheduleRule.duration = value.Duration;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Is this schedule isDirty since last sync op.
        /// </summary>
        public virtual bool IsDirty
        {
            get
            {
                return this.isDirty;
            }
            protected set
            {
                this.isDirty = value;
            }
        }

        /// <summary>
        /// Convert schedule to internal structure for communication with JALDERIA. Not for external use.
        /// </summary>
        internal virtual JalderiaScheduleRule ScheduleRule
        {
            get
            {
                lock (Latch)
                    return this.scheduleRule;
            }

            set
            {
                lock (Latch)
                {
                    // A rule from the server may replace this one only for the same period, so a
                    // minute schedule cannot be turned into another kind.
                    if (this.scheduleRule.period != value.period)
                        throw new InvalidOperationException(
                            string.Format(
                                "value schedule period:{0} does not match rule schedule period:{1}",
                                value.period,
                                this.scheduleRule.period));

                    this.scheduleRule = value;
                    // Receiving a rule counts as synchronised, so local changes are no longer
                    // pending.
                    this.IsDirty = false;
                }
            }
        }
    }
}
