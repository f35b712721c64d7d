/*
 * Calendar trigger holding an optional minute, hour, day and month, plus a Weekday value.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    public class CalendarTrigger
    {
        public int? Minute { get; set; }

        public int? Hour { get; set; }

        public int? Day { get; set; }

        public Weekday Weekday { get; set; }

        public int? Month { get; set; }
    }
}
