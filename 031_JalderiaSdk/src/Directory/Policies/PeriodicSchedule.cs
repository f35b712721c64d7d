using System;
using System.Linq;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
    /// Represents periodic schedule - schedule that execute periodic task.
    /// </summary>
    /// <typeparam name="T">entry type</typeparam>
    public abstract class PeriodicSchedule<T> : Schedule where T : ScheduleEntry, new()
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="period">schedule period</param>
        protected PeriodicSchedule(JalderiaSchedulePeriod period)
            : base(period)
        {
        }

        private ScheduleEntryCollection<T> entries;

        /// <summary>
        /// Collection of schedule entries;
        /// </summary>
        public ScheduleEntryCollection<T> Entries
        {
            get
            {
                // The null check is outside the lock, so two threads can each build a collection
                // and one may be lost.
                if (entries == null)
                    lock (Latch)
                        entries = new ScheduleEntryCollection<T>(this);

                return entries;
            }
        }

        /// <summary>
        /// Start time of schedule - this time will be the base for unapplicable times and Day of month or mont for Monthly schedules.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                lock (Latch)
                    return scheduleRule.startTime;
            }
            set
            {
                lock (Latch)
                {
                    scheduleRule.startTime = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Schedule expiration time.
        /// </summary>
        public DateTime ExpirationTime
        {
            get
            {
                lock (Latch)
                    return scheduleRule.expirationTime;
            }
            set
            {
                lock (Latch)
                {
                    scheduleRule.expirationTime = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Describes how periodic is job execution. Unapplicable for Daily and Weekly schedules.
        /// </summary>
        public UInt32 Recurrency
        {
            get
            {
                lock (Latch)
                    return scheduleRule.recurEvery;
            }
            set
            {
                lock (Latch)
                {
                    scheduleRule.recurEvery = value;
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Dates exclusion configuration.
        /// </summary>
        public ScheduleExclusion Exclusion
        {
            get
            {
                lock (Latch)
                    return new ScheduleExclusion
                    {
                        HoursOfDay = scheduleRule.hoursExcluded,
                        DaysOfWeek = scheduleRule.weekDaysExcluded,
                        MonthsOfYear = scheduleRule.monthsExcluded,
                        Dates = scheduleRule.datesExcluded,
                    };
            }
            set
            {
                // Hours must lie in 0..23; months must lie in 1..12.
                if (value.HoursOfDay != null && value.HoursOfDay.Count(hour => hour < 0 || hour > 23) != 0)
                    throw new ArgumentOutOfRangeException("HourOfDay");

                if (value.MonthsOfYear != null && value.MonthsOfYear.Count(month => month < 1 || month > 12) != 0)
                    throw new ArgumentOutOfRangeException("MonthOfYear");

                // These writes happen without taking Latch, unlike the other setters.
                scheduleRule.hoursExcluded = value.HoursOfDay;
                scheduleRule.monthsExcluded = value.MonthsOfYear;
                scheduleRule.weekDaysExcluded = value.DaysOfWeek;
                scheduleRule.datesExcluded = value.Dates;

                IsDirty = true;
            }
        }

        /// <summary>
        /// was policy schedule changed since last call to SyncManager.Update()
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                lock (Latch)
                    return base.IsDirty || Entries.IsDirty;
            }
            protected set
            {
                base.IsDirty = value;
            }
        }

        internal abstract TimeSpan MaxEntryTime { get; }

        /// <summary>
        /// Convert schedule to internal structure for communication with JALDERIA. Not for external use.
        /// </summary>
        internal override JalderiaScheduleRule ScheduleRule
        {
            get
            {
                lock (Latch)
                {
                    // times and parameters are rebuilt only when entries changed, e.g. three
                    // entries give two arrays of length 3, index-aligned.
                    if (Entries.IsDirty)
                    {
                        scheduleRule.times = new TimeSpan[Entries.Count];
                        scheduleRule.parameters = new Object[Entries.Count];

                        int i = 0;
                        foreach (T entry in Entries)
                        {
                            scheduleRule.times[i] = entry.Time;
                            (scheduleRule.parameters as object[])[i] = entry.Parameters != null ? entry.Parameters.Parameters : null;
                            i++;
                        }
                    }

                    return base.ScheduleRule;
                }
            }

            set
            {
                lock (Latch)
                {
                    base.ScheduleRule = value;
                    // Dropping the collection makes Entries rebuild from the new rule on next
                    // access.
                    entries = null;
                    IsDirty = false;
                }
            }
        }
    }
}
