using System;

namespace Jalderia.Sdk.Directory.Policies
{
	/// <summary>
	/// Schedule exclusion filter object.
	/// For fields set all entries are excluded for this field.
	/// </summary>
	public struct ScheduleExclusion
	{
		/// <summary>
		/// Hours of day. Zero based.
		/// </summary>
		public uint[] HoursOfDay { get; set; }
		/// <summary>
		/// Days of week.
		/// </summary>
		public DayOfWeek[] DaysOfWeek { get; set; }
		/// <summary>
		/// Months of year.
		/// </summary>
		public uint[] MonthsOfYear { get; set; }
		/// <summary>
		/// Dates should be excluded from schedule.
		/// </summary>
		public DateTime[] Dates { get; set; }
	}
}
