/*
 * Describes a schedule that either repeats every N seconds or matches calendar fields (minute,
 * hour, day, month, weekday), where -1 or Weekday.NotSet marks a field as unset. The static
 * factories are the public way to build one, and each forwards to one of the two private
 * constructors. The calendar constructor checks upper bounds, then Validate rejects a trigger with
 * no field set. The Weekday setter is the only mutation, and it re-runs Validate.
 */
using System;

namespace VALSAFEN.Client.Core.Schedule
{
    public class CalendarTrigger
    {
        public static CalendarTrigger EveryWeekend(int minute, int hour)
        {
            return EveryWeekday(minute, hour, Weekday.Weekends);
        }

        public static CalendarTrigger EveryWorkday(int minute, int hour)
        {
            return EveryWeekday(minute, hour, Weekday.Workdays);
        }

        public static CalendarTrigger Every(int minute, int hour = -1, int day = -1, int month = -1,
            Weekday weekday = Weekday.NotSet)
        {
            return new CalendarTrigger(minute, hour, day, month, weekday);
        }

        public static CalendarTrigger WithInterval(int seconds)
        {
            return new CalendarTrigger(seconds);
        }

        /// <summary>
        /// Day is never passed here, so it stays -1; EveryWeekday(30, 8, Weekday.Workdays) gives
        /// minute 30 and hour 8 on workdays.
        /// </summary>
        public static CalendarTrigger EveryWeekday(int minute, int hour = -1, Weekday weekday = Weekday.NotSet,
            int month = -1)
        {
            return new CalendarTrigger(minute, hour, weekday: weekday, month: month);
        }

        /// <summary>
        /// An interval trigger leaves every calendar field at -1, and a calendar trigger leaves
        /// seconds at -1.
        /// </summary>
        private readonly int seconds = -1;

        private readonly int minute = -1;

        private readonly int hour = -1;

        private readonly int day = -1;

        private Weekday weekday = Weekday.NotSet;

        private readonly int month = -1;

        private CalendarTrigger(int seconds)
        {
            if (seconds <= 0)
                throw new ArgumentException("seconds cannot be negative or equals 0");

            this.seconds = seconds;
        }

        private CalendarTrigger(int minute = -1, int hour = -1, int day = -1, int month = -1,
            Weekday weekday = Weekday.NotSet)
        {
            // Only upper bounds are checked, so any negative value is accepted and simply reads as
            // unset.
            if (minute > 59) throw new ArgumentException("minute expected to be less or equals 59");

            if (hour > 23) throw new ArgumentException("hour expected to be less or equals 23");

            if (day > 31) throw new ArgumentException("day expected to be less or equals 31");

            if (month > 12) throw new ArgumentException("month expected to be less or equals 12");

            this.minute = minute;

            this.hour = hour;

            this.day = day;

            this.month = month;

            this.weekday = weekday;

            Validate();
        }

        private void Validate()
        {
            // Day and month count as set only from 1 up. For example, Every(-1) throws, while
            // Every(-1, weekday: Weekday.Weekends) passes.
            if (minute < 0 && hour < 0 && day < 1 && month < 1)
            {
                if (weekday == Weekday.NotSet)
                    throw new ArgumentException("Setup arguments are not valid");
            }
        }
        public bool HasSeconds => seconds > -1;

        public int Seconds => seconds;

        public bool HasMinute => minute > -1;

        public int Minute => minute;

        public bool HasHour => hour > -1;

        public int Hour => hour;

        public bool HasDay => day > -1;

        public int Day => day;

        public bool HasWeekday => weekday != Weekday.NotSet;

        public Weekday Weekday
        {
            get => weekday;
            set
            {
                weekday = value;
                // The new value is stored before the check. Setting NotSet on an interval trigger
                // therefore throws, yet weekday has already changed.
                Validate();
            }
        }

        /// <summary>
        /// Unlike the other Has properties, this one treats 0 as unset, which matches Validate's
        /// month &lt; 1.
        /// </summary>
        public bool HasMonth => month > 0;

        public int Month => month;
    }
}
