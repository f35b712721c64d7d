/*
 * Passes files whose modification time lies in an inclusive UTC range, and always passes folders.
 * The nested TimePeriod, reached through NotOlderThen, builds such a filter for a window that ends
 * at the current UTC minute and reaches back a given count of minutes, hours, days, weeks, months
 * or years, e.g. NotOlderThen(3).Days().
 */
using System;

namespace VALSAFEN.Client.Core.Engine.Filters
{
    public class FilterByModifyTime : Filter
    {
        private readonly DateTime fromTimeUtc;
        private readonly DateTime toTimeUtc;

        public FilterByModifyTime(DateTime fromTimeUtc, DateTime toTimeUtc)
        {
            // Equal bounds are allowed and give a range of a single instant.
            if (fromTimeUtc > toTimeUtc)
            {
                throw new ArgumentOutOfRangeException("fromTimeUtc cannot be greater then toTimeUtc");
            }

            this.fromTimeUtc = fromTimeUtc;
            this.toTimeUtc = toTimeUtc;
        }

        public override bool SatisfiedWith(FileEntry entry)
        {
            if (entry.IsFolder)
            {
                return true;
            }

            var modifiedUtc = entry.ModifiedUtc;

            // Both ends are inclusive. DateTime comparison uses ticks only and ignores Kind, so
            // ModifiedUtc is compared as if it were UTC.
            return this.fromTimeUtc <= modifiedUtc && modifiedUtc <= this.toTimeUtc;
        }

        public static TimePeriod NotOlderThen(int value)
        {
            return new TimePeriod(value);
        }

        public class TimePeriod
        {
            private readonly int time;

            public TimePeriod(int time)
            {
                if (time < 0)
                {
                    throw new ArgumentException("time cannot be negative");
                }

                this.time = time;
            }

            public Filter Minutes()
            {
                var utcNow = UtcNow();
                return new FilterByModifyTime(utcNow.AddMinutes(-time), utcNow);
            }

            public Filter Hours()
            {
                var utcNow = UtcNow();
                return new FilterByModifyTime(utcNow.AddHours(-time), utcNow);
            }

            public Filter Days()
            {
                var utcNow = UtcNow();
                return new FilterByModifyTime(utcNow.AddDays(-time), utcNow);
            }

            public Filter Weeks()
            {
                var utcNow = UtcNow();
                // A week is counted as exactly seven days, so a time of 2 gives a 14-day window.
                return new FilterByModifyTime(utcNow.AddDays(-time * 7), utcNow);
            }

            public Filter Months()
            {
                var utcNow = UtcNow();
                return new FilterByModifyTime(utcNow.AddMonths(-time), utcNow);
            }

            public Filter Years()
            {
                var utcNow = UtcNow();
                return new FilterByModifyTime(utcNow.AddYears(-time), utcNow);
            }

            /// <summary>
            /// Drops seconds and sub-second ticks, so both bounds fall on a whole minute. At
            /// 10:37:45 UTC, Hours() with a time of 2 yields 08:37:00 to 10:37:00, and a file
            /// modified at 10:37:30 lies above the upper bound.
            /// </summary>
            private static DateTime UtcNow()
            {
                var now = DateTime.UtcNow;
                return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0, DateTimeKind.Utc);
            }
        }
    }
}
