/*
 * Describes a weekly schedule for the Task Scheduler library: a start time, a DaysOfTheWeek flag
 * set, a week interval and an optional end time, built from flags, a day number, a backup-policy
 * day or a System.DayOfWeek. The GetDayOfTheWeek overloads, GetBackupPolicyDayOfTheWeek and
 * GetOneDayNumber translate between these day forms, with day numbers running from 1 for Sunday to
 * 7 for Saturday. GetTrigger turns the stored values into a WeeklyTrigger, and ToString renders
 * localized day names with the start time. The explicit operators copy the same fields to and from
 * TaskTimeWeeklyContract. Equality and IsValid look only at the hour and minute of the start time.
 */
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using Trigger = Microsoft.Win32.TaskScheduler.Trigger;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
using VALSAFEN.Integration.Scheduler2.Properties;
using VALSAFEN.Integration.Scheduler2.Settings;
using VALSAFEN.SDK.Contracts.Scheduling;

namespace VALSAFEN.Integration.Scheduler2.TaskTimes
{
    /// <summary>
    /// Describe a weekly trigger.
    /// </summary>
    public sealed class TaskTimeWeekly : TaskTimeBase
    {
        /// <summary>
        /// The start time supplies both the first date and the time of day the trigger fires.
        /// </summary>
        private readonly DateTime _startTime;
        /// <summary>
        /// A flag set that can hold several days; the single-day constructors set exactly one flag.
        /// </summary>
        private readonly DaysOfTheWeek _weekDays;
        /// <summary>
        /// Passed straight to WeeklyTrigger: 1 means every week, 2 every other week.
        /// </summary>
        private readonly short _weeksInterval;
        private const int EveryWeekInterval = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskTimeWeekly"/> class.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="weekDays">The week days.</param>
        /// <param name="weeksInterval">The weeks interval.</param>
        /// <param name="endTime">The end time.</param>
        public TaskTimeWeekly(DateTime startTime, DaysOfTheWeek weekDays, short weeksInterval, DateTime endTime = default(DateTime))
        {
            // The only constructor that accepts several days and an interval other than 1, and the
            // one the contract conversion uses. IsValid treats an EndTime equal to
            // default(DateTime) as no end time.
            _startTime = startTime.ToUnspecified();
            _weekDays = weekDays;
            _weeksInterval = weeksInterval;
            EndTime = endTime.ToUnspecified();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskTimeWeekly"/> class.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="dayNumber">The day number.</param>
        /// <param name="endTime">The end time.</param>
        public TaskTimeWeekly(DateTime startTime, int dayNumber, DateTime endTime = default(DateTime))
        {
            _startTime = startTime.ToUnspecified();
            // dayNumber must be between 1 and 7, where 1 is Sunday; any other value makes the
            // constructor throw ArgumentOutOfRangeException.
            _weekDays = GetDayOfTheWeek(dayNumber);
            _weeksInterval = EveryWeekInterval;
            EndTime = endTime.ToUnspecified();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskTimeWeekly"/> class.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="weekDay">The week day.</param>
        /// <param name="endTime">The end time.</param>
        public TaskTimeWeekly(DateTime startTime, BackupPolicyDayOfTheWeek weekDay, DateTime endTime = default(DateTime))
        {
            _startTime = startTime.ToUnspecified();
            // Single-day constructors fix the interval at EveryWeekInterval, so the task runs
            // every week.
            _weekDays = GetDayOfTheWeek(weekDay);
            _weeksInterval = EveryWeekInterval;
            EndTime = endTime.ToUnspecified();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskTimeWeekly"/> class.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="weekDay">The week day.</param>
        /// <param name="endTime">The end time.</param>
        public TaskTimeWeekly(DateTime startTime, DayOfWeek weekDay, DateTime endTime = default(DateTime))
        {
            _startTime = startTime.ToUnspecified();
            _weekDays = GetDayOfTheWeek(weekDay);
            _weeksInterval = EveryWeekInterval;
            EndTime = endTime.ToUnspecified();
        }

        private static DaysOfTheWeek GetDayOfTheWeek(DayOfWeek dayOfTheWeek)
        {
            // Maps System.DayOfWeek, where Sunday is 0, to the single matching library flag; a
            // value outside the seven days throws.
            switch (dayOfTheWeek)
            {
                case DayOfWeek.Sunday:
                    return DaysOfTheWeek.Sunday;
                case DayOfWeek.Monday:
                    return DaysOfTheWeek.Monday;
                case DayOfWeek.Tuesday:
                    return DaysOfTheWeek.Tuesday;
                case DayOfWeek.Wednesday:
                    return DaysOfTheWeek.Wednesday;
                case DayOfWeek.Thursday:
                    return DaysOfTheWeek.Thursday;
                case DayOfWeek.Friday:
                    return DaysOfTheWeek.Friday;
                case DayOfWeek.Saturday:
                    return DaysOfTheWeek.Saturday;
                default:
                    throw new ArgumentOutOfRangeException("dayOfTheWeek");
            }
        }

        private static DayOfWeek GetDayOfTheWeek(DaysOfTheWeek weekDays)
        {
            // Accepts exactly one flag. A combined set such as Monday | Friday, or an empty set,
            // matches no case and throws, so the DayOfWeek property works only for single-day
            // schedules.
            switch (weekDays)
            {
                case DaysOfTheWeek.Sunday:
                    return DayOfWeek.Sunday;
                case DaysOfTheWeek.Monday:
                    return DayOfWeek.Monday;
                case DaysOfTheWeek.Tuesday:
                    return DayOfWeek.Tuesday;
                case DaysOfTheWeek.Wednesday:
                    return DayOfWeek.Wednesday;
                case DaysOfTheWeek.Thursday:
                    return DayOfWeek.Thursday;
                case DaysOfTheWeek.Friday:
                    return DayOfWeek.Friday;
                case DaysOfTheWeek.Saturday:
                    return DayOfWeek.Saturday;
                default:
                    throw new ArgumentOutOfRangeException(nameof(weekDays));
            }
        }

        private static DaysOfTheWeek GetDayOfTheWeek(int dayNumber)
        {
            // For example, 2 gives Monday and 7 gives Saturday. GetDayNames depends on this
            // Sunday-first order.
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
                    throw new ArgumentOutOfRangeException("dayNumber", dayNumber, null);
            }
        }

        /// <summary>
        /// Gets the day of the week.
        /// </summary>
        /// <param name="dayOfTheWeek">The day of the week.</param>
        public static DaysOfTheWeek GetDayOfTheWeek(BackupPolicyDayOfTheWeek dayOfTheWeek)
        {
            // Public mapping from the backup-policy day to one library flag; values outside the
            // seven days throw.
            switch (dayOfTheWeek)
            {
                case BackupPolicyDayOfTheWeek.Sunday:
                    return DaysOfTheWeek.Sunday;
                case BackupPolicyDayOfTheWeek.Monday:
                    return DaysOfTheWeek.Monday;
                case BackupPolicyDayOfTheWeek.Tuesday:
                    return DaysOfTheWeek.Tuesday;
                case BackupPolicyDayOfTheWeek.Wednesday:
                    return DaysOfTheWeek.Wednesday;
                case BackupPolicyDayOfTheWeek.Thursday:
                    return DaysOfTheWeek.Thursday;
                case BackupPolicyDayOfTheWeek.Friday:
                    return DaysOfTheWeek.Friday;
                case BackupPolicyDayOfTheWeek.Saturday:
                    return DaysOfTheWeek.Saturday;
                default:
                    throw new ArgumentOutOfRangeException("dayOfTheWeek", dayOfTheWeek, null);
            }
        }

        public override Frequency TaskFrequency
        {
            get { return Frequency.Weekly; }
        }

        /// <summary>
        /// Gets the week days.
        /// </summary>
        public DaysOfTheWeek WeekDays
        {
            get { return _weekDays; }
        }

        /// <summary>
        /// Gets the day of week.
        /// </summary>
        public DayOfWeek DayOfWeek
        {
            // Throws ArgumentOutOfRangeException when WeekDays holds more than one day or none.
            get { return GetDayOfTheWeek(WeekDays); }
        }

        /// <summary>
        /// Gets the start time.
        /// </summary>
        public DateTime StartTime
        {
            get { return _startTime; }
        }

        /// <summary>
        /// Gets the end time.
        /// </summary>
        public DateTime EndTime { get; private set; }

        /// <summary>
        /// Gets the weeks interval.
        /// </summary>
        public short WeeksInterval
        {
            get { return _weeksInterval; }
        }

        private string GetDayNames()
        {
            // Day names come from the current UI culture; a neutral culture is replaced by its
            // specific culture before DateTimeFormat is read.
            var ci = Thread.CurrentThread.CurrentUICulture;
            if (ci.IsNeutralCulture) ci = CultureInfo.CreateSpecificCulture(ci.Name);

            var dtfi = ci.DateTimeFormat;
            var dayNames = dtfi.DayNames;

            var sb = new StringBuilder();
            // Walks day numbers 1 to 7, turns each into its flag and skips those missing from
            // _weekDays; index shift - 1 lines up with DayNames, which starts at Sunday. For
            // example, Monday | Wednesday under an English UI culture yields "Monday, Wednesday",
            // and an empty set yields an empty string.
            for (var shift = 1; shift < 8; shift++)
            {
                var current = GetDayOfTheWeek(shift);
                if ((_weekDays & current) != current)
                    continue;
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append(dayNames[shift - 1]);
            }

            return sb.ToString();
        }

        public override string ToString()
        {
            // The start time is formatted with SchedulingSettings.TimeFormat; the end time and the
            // week interval are not part of the text.
            return string.Format(Resources.TaskTime_ProtectWeekly, GetDayNames(), _startTime.ToString(SchedulingSettings.TimeFormat));
        }

        public static BackupPolicyDayOfTheWeek GetBackupPolicyDayOfTheWeek(DaysOfTheWeek dayOfTheWeek)
        {
            // As in the other single-day mappings, a combination of days throws here.
            switch (dayOfTheWeek)
            {
                case DaysOfTheWeek.Sunday:
                    return BackupPolicyDayOfTheWeek.Sunday;
                case DaysOfTheWeek.Monday:
                    return BackupPolicyDayOfTheWeek.Monday;
                case DaysOfTheWeek.Tuesday:
                    return BackupPolicyDayOfTheWeek.Tuesday;
                case DaysOfTheWeek.Wednesday:
                    return BackupPolicyDayOfTheWeek.Wednesday;
                case DaysOfTheWeek.Thursday:
                    return BackupPolicyDayOfTheWeek.Thursday;
                case DaysOfTheWeek.Friday:
                    return BackupPolicyDayOfTheWeek.Friday;
                case DaysOfTheWeek.Saturday:
                    return BackupPolicyDayOfTheWeek.Saturday;
                default:
                    throw new ArgumentOutOfRangeException("dayOfTheWeek", dayOfTheWeek, null);
            }
        }

        public static int GetOneDayNumber(DaysOfTheWeek dayOfWeek)
        {
            // Reverses GetDayOfTheWeek(int): Sunday gives 1 and Saturday gives 7. A combined or
            // empty flag set throws NotSupportedException rather than ArgumentOutOfRangeException.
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

        /// <summary>
        /// Gets the trigger.
        /// </summary>
        public override Trigger GetTrigger()
        {
            // WeeklyTrigger takes the whole flag set and interval, so a multi-day schedule becomes
            // one trigger. StartBoundary sets the first date and the time of day, and RandomDelay
            // comes from the base class.
            return new WeeklyTrigger(_weekDays, _weeksInterval)
            {
                StartBoundary = _startTime,
                RandomDelay = RandomDelay
            };
        }

        public override DateTime GetTaskEndTime()
        {
            // Returns EndTime as stored, which is default(DateTime) when none was given.
            return EndTime;
        }

        public override bool IsValid
        {
            // False only when an end time is set and its hour and minute equal those of the start,
            // whatever the dates. For example, a start of 08:00 with an end of 08:00 gives false,
            // while an end of 09:15 or no end time gives true.
            get { return !(EndTime != default(DateTime) && StartTime.Hour == EndTime.Hour && StartTime.Minute == EndTime.Minute); }
        }

        private bool Equals(TaskTimeWeekly other)
        {
            // EndTime is compared in full, but the start time only by hour and minute. Two
            // schedules starting at 08:00 on different dates with the same days, interval and end
            // time are therefore equal.
            return EndTime.Equals(other.EndTime) && _startTime.Hour.Equals(other._startTime.Hour)
                   && _startTime.Minute.Equals(other._startTime.Minute) && _weekDays == other._weekDays
                   && _weeksInterval == other._weeksInterval;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the same five values that Equals compares, in a fixed order with
                // multiplier 397, so equal instances share a hash; unchecked lets the products
                // wrap.
                var hashCode = EndTime.GetHashCode();
                hashCode = (hashCode * 397) ^ _startTime.Hour.GetHashCode();
                hashCode = (hashCode * 397) ^ _startTime.Minute.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)_weekDays;
                hashCode = (hashCode * 397) ^ _weeksInterval.GetHashCode();
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((TaskTimeWeekly)obj);
        }

        public static explicit operator TaskTimeWeeklyContract(TaskTimeWeekly taskTimeWeekly)
        {
            // A null instance yields a null contract.
            if (taskTimeWeekly == null)
            {
                return null;
            }

            // The flag set is cast to Weekday by its numeric value, so the day bits are carried
            // over unchanged.
            return new TaskTimeWeeklyContract()
            {
                StartTime = taskTimeWeekly.StartTime,
                Weekdays = (Weekday)taskTimeWeekly.WeekDays,
                WeeksInterval = taskTimeWeekly.WeeksInterval,
                EndTime = taskTimeWeekly.EndTime
            };
        }

        public static explicit operator TaskTimeWeekly(TaskTimeWeeklyContract taskTimeWeeklyContract)
        {
            // Uses the full constructor, so a multi-day set and any week interval survive the
            // round trip. The cast back to DaysOfTheWeek is again by numeric value, and both times
            // pass through ToUnspecified once more.
            return new TaskTimeWeekly(taskTimeWeeklyContract.StartTime, (DaysOfTheWeek)taskTimeWeeklyContract.Weekdays,
                taskTimeWeeklyContract.WeeksInterval, taskTimeWeeklyContract.EndTime);
        }
    }
}
