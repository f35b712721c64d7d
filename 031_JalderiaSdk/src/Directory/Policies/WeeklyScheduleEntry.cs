/*
 * Keeps a weekly schedule slot as one TimeSpan. Its Days part is the day's offset from the current
 * culture's first day of the week, and its clock part is the time of day. The constructor checks
 * the clock values, encodes the day and stores the task parameters; DayOfWeek decodes the day
 * again.
 */
using System;
using System.Xml.Serialization;

namespace Jalderia.Sdk.Directory.Policies
{
    public class WeeklyScheduleEntry : DailyScheduleEntry
    {
        #region Constructors and Destructor

        public WeeklyScheduleEntry( DayOfWeek dayOfWeek, int hours, int minutes, int seconds, Tasks.TaskParams parameters )
        {
            if ( hours < 0 || hours > 23 )
            {
                throw new ArgumentOutOfRangeException( "hours" );
            }

            if ( minutes < 0 || minutes > 59 )
            {
                throw new ArgumentOutOfRangeException( "minutes" );
            }

            if ( seconds < 0 || seconds > 59 )
            {
                throw new ArgumentOutOfRangeException( "seconds" );
            }

            DayOfWeek firstDay = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            int days;

            if ( firstDay <= dayOfWeek )
            {
                days = (int) dayOfWeek - (int) firstDay;
            }
            else
            {
                // Wraps days that fall before the first day forward by a week. With Monday (1) as
                // the first day and Sunday (0) given, days = 0 + 7 - 1 = 6.
                days = (int) dayOfWeek + 7 - (int) firstDay;
            }

            Time = new TimeSpan( days, hours, minutes, seconds );

            Parameters = parameters;
        }

        public WeeklyScheduleEntry()
        {
        }

        #endregion

        /// <summary>
        /// Time.Days is the offset from the culture's first day, not a DayOfWeek value, so the
        /// first day is added back to restore the day passed in.
        /// </summary>
        public DayOfWeek DayOfWeek => (DayOfWeek) ( ( Time.Days + (int) System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek ) % 7 );
    }
}
