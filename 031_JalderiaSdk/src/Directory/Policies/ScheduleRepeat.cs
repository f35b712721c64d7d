/*
 * A mutable value pair of TimeSpans, Interval and Duration, used for repeating schedules.
 */
using System;

namespace Jalderia.Sdk.Directory.Policies
{
    public struct ScheduleRepeat
    {
        public TimeSpan Interval;
        public TimeSpan Duration;
    }
}
