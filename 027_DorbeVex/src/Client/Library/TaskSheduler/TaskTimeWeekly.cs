/*
 * Describes a weekly schedule: a set of weekday flags, a week interval and a time of day.
 * GetDayOfTheWeek and GetOneDayNumber map between the numbers 1 to 7 (Sunday first) and single
 * DaysOfTheWeek flags. GetDayNames uses that mapping to list the chosen days in the UI culture.
 * The schedule turns back into a WeeklyTrigger and steps back seven days at a time for counting.
 */
using System;
using System.Text;
using DorbeVex.Integration.Scheduler;
using DorbeVex.Common.Scheduler;


namespace DorbeVex.Client.Library.TaskSheduler
{
    public class TaskTimeWeekly : TaskTimeBase
    {
        /// <summary>
        /// ToString compares against this interval to pick the "Weekly" wording. The day-number
        /// constructor also uses it.
        /// </summary>
        private const int everyWeekInterval = 1;
        private readonly DaysOfTheWeek weekDays;
        private readonly short weeksInterval;
        private DateTime startTime;

        public TaskTimeWeekly(DateTime startTime, DaysOfTheWeek weekDays, short weeksInterval)
        {
            this.startTime = startTime;
            this.weekDays = weekDays;
            this.weeksInterval = weeksInterval;
        }

        /// <summary>
        /// Builds a one-day, every-week schedule from a day number 1 (Sunday) to 7 (Saturday).
        /// Other numbers throw IndexOutOfRangeException.
        /// </summary>
        public TaskTimeWeekly(DateTime startTime, int dayNumber)
        {
            this.startTime = startTime;
            weekDays = GetDayOfTheWeek(dayNumber);
            weeksInterval = everyWeekInterval;
        }

        public override Frequency TaskFrequency
        {
            get { return Frequency.Weekly; }
        }

        public DaysOfTheWeek WeekDays
        {
            get { return weekDays; }
        }

        public DateTime StartTime
        {
            get { return startTime; }
        }

        public short WeeksInterval
        {
            get { return weeksInterval; }
        }

        protected string GetDayNames()
        {
            // A neutral UI culture is swapped for its specific culture before day names are read
            // from DateTimeFormat.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            if (culture.IsNeutralCulture)
            {
                culture = System.Globalization.CultureInfo.CreateSpecificCulture(culture.Name);
            }
            // DayNames starts with Sunday at index 0, so dayNumber-1 matches the 1 = Sunday
            // mapping.
            var dayNames = culture.DateTimeFormat.DayNames;
            StringBuilder result = new StringBuilder();
            //    start = Sunday, end = Saturday!
            for (int dayNumber = 1; dayNumber < 8; dayNumber++)
            {
                var d = GetDayOfTheWeek(dayNumber);
                // Tests each single flag against the combined mask. Monday|Friday gives "Monday,
                // Friday" in English, always in Sunday-to-Saturday order.
                if ((weekDays & d) == d)
                {
                    if (result.Length != 0)
                    {
                        result.Append(", ");
                    }
                    result.Append(dayNames[dayNumber-1]);
                }
            }
            return result.ToString();
        }

        public override string ToString()
        {
            // An interval of 1 gives "Weekly on Monday at ...". An interval of 2 gives "Every 2
            // week on Monday at ...".
            if (weeksInterval != everyWeekInterval)
            {
                return string.Format("Every {0} week on {1} at {2}", weeksInterval, GetDayNames(), startTime);
            }
            else
            {
                return string.Format("Weekly on {0} at {1}", GetDayNames(), startTime);
            }
        }

        /// <summary>
        /// Maps 1..7 to Sunday..Saturday. Any other number throws IndexOutOfRangeException.
        /// </summary>
        private static DaysOfTheWeek GetDayOfTheWeek(int dayNumber)
        {
            switch (dayNumber)
            {
                case 1:
                    return DaysOfTheWeek.Sunday;
                case 2:
                    return DaysOfTheWeek.Monday;
                case 3:
                    return DaysOfTheWeek.Tuesday;
                case 4:
                    return DaysOfTheWeek.Wednesday;
                case 5:
                    return DaysOfTheWeek.Thursday;
                case 6:
                    return DaysOfTheWeek.Friday;
                case 7:
                    return DaysOfTheWeek.Saturday;
                default:
                    throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// The reverse of GetDayOfTheWeek, and it accepts only one flag. A combined value such as
        /// Monday|Friday goes to default and throws NotSupportedException.
        /// </summary>
        public static int GetOneDayNumber(DaysOfTheWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DaysOfTheWeek.Sunday:
                    return 1;
                case DaysOfTheWeek.Monday:
                    return 2;
                case DaysOfTheWeek.Tuesday:
                    return 3;
                case DaysOfTheWeek.Wednesday:
                    return 4;
                case DaysOfTheWeek.Thursday:
                    return 5;
                case DaysOfTheWeek.Friday:
                    return 6;
                case DaysOfTheWeek.Saturday:
                    return 7;    
                default:
                    throw new NotSupportedException();
            }
        }

        public override Trigger GetTrigger()
        {
            return new WeeklyTrigger((short) startTime.Hour, (short) startTime.Minute, weekDays, weeksInterval);
        }

        public override string ToShortString()
        {
            return "Weekly";
        }

        protected override DateTime GetPrevRunTime(DateTime nextRunTime)
        {
            // Each step is one week, so CountShouldOccurred counts one run per week in the range.
            return nextRunTime.AddDays(-7);
        }
    }
}
