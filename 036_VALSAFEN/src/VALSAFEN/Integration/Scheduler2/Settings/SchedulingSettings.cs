using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace VALSAFEN.Integration.Scheduler2.Settings
{
    /// <summary>
    /// Shared scheduling constants: the time-of-day format the task times display, and the
    /// reading of the " endtime=HH:mm:ss" part that the scheduler appends to a task's arguments.
    /// </summary>
    public static class SchedulingSettings
    {
        public const string TimeFormat = "HH:mm";

        private static readonly Regex EndTimePattern = new Regex(@"(?:^|\s)endtime=(\d{1,2}:\d{2}:\d{2})", RegexOptions.IgnoreCase);

        /// <summary>
        /// The end time (today's date) written in the task arguments, or default(DateTime), which
        /// stands for "no end", when the arguments carry none.
        /// </summary>
        public static DateTime GetEndTimeFromString(string taskParameters)
        {
            if (string.IsNullOrEmpty(taskParameters))
                return default(DateTime);

            var match = EndTimePattern.Match(taskParameters);
            if (!match.Success)
                return default(DateTime);

            var time = TimeSpan.ParseExact(match.Groups[1].Value, @"h\:mm\:ss", CultureInfo.InvariantCulture);
            return DateTime.Today.Add(time);
        }
    }
}
