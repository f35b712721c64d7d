/*
 * A recurring date given by a weekday and its ordinal position within a month, stored as a
 * serializable pair of public fields.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]
    public struct JalderiaFloatingDate
    {
        public JalderiaWeekDayNumberInMonth weekDayNumberInMonth;
        public DayOfWeek weekDay;

        public JalderiaFloatingDate(JalderiaWeekDayNumberInMonth weekDayNumberInMonth, DayOfWeek weekDay)
        {
            this.weekDayNumberInMonth = weekDayNumberInMonth;
            this.weekDay = weekDay;
        }
    }
}
