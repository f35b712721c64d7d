using System;
using Jalderia.Sdk.Tasks;

namespace Jalderia.Sdk.Directory.Policies
{
	/// <summary>
	/// The class is describing monthly schedule entry.
	/// </summary>
	public class MonthlyScheduleEntry : DailyScheduleEntry
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="MonthlyScheduleEntry"/> class using a day number, hours, minutes, seconds and task parameters.
        /// </summary>
        /// <param name="dayOfMonth">Day of month where the event should occur.</param>
        /// <param name="hours">Hours.</param>
        /// <param name="minutes">Minutes.</param>
        /// <param name="seconds">Seconds.</param>
        /// <param name="parameters">Task parameters.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// dayOfMonth is not in the range 0-30.
        /// -or-
        /// hours is not in the range 0-23.
        /// -or
        /// minutes is not in the range 0-59.
        /// -or
        /// seconds is not in the range 0-59.
        /// </exception>
        public MonthlyScheduleEntry(int dayOfMonth, int hours, int minutes, int seconds, TaskParams parameters)
		{
            // The day is zero-based, so 0 is the first day of the month and 30 is the 31st. This
            // keeps Time below the 31-day MaxEntryTime.
            if (dayOfMonth < 0 || dayOfMonth > 30)
                throw new ArgumentOutOfRangeException("dayOfMonth");

            if (hours < 0 || hours > 23)
                throw new ArgumentOutOfRangeException("hours");

            if (minutes < 0 || minutes > 59)
                throw new ArgumentOutOfRangeException("minutes");

            if (seconds < 0 || seconds > 59)
                throw new ArgumentOutOfRangeException("seconds");

            // The day goes into the TimeSpan days component. For example, day 4 at 02:30:00 gives
            // 4.02:30:00, and DayOfMonth reads it back as 4.
            Time = new TimeSpan(dayOfMonth, hours, minutes, seconds);
			Parameters = parameters;
		}

		/// <summary>
		/// Creates new empty monthly schedule entry.
		/// </summary>
		public MonthlyScheduleEntry()
		{
		}

        /// <summary>
        /// Gets the day of month.
        /// </summary>
        /// <value>The day of month.</value>
        public int DayOfMonth
        {
            // Returns the zero-based day that was stored, not a calendar day number.
            get { return Time.Days; }
        }
	}
}
