using System;
using Jalderia.Common;
using Jalderia.Sdk.Tasks;

namespace Jalderia.Sdk.Directory.Policies
{
	/// <summary>
	/// Class represents monthly policy schedule.
	/// </summary>
	public class MonthlySchedule : PeriodicSchedule<MonthlyScheduleEntry>
	{
		/// <summary>
		/// Creates new monthly policy schedule.
		/// </summary>
		public MonthlySchedule()
			: base(JalderiaSchedulePeriod.MonthlyByPeriodSpecifiedDate)
		{
		}

		/// <summary>
		/// Entry times are offsets from the start of the period. Any offset of 31 days or more is
		/// rejected by ScheduleEntryCollection.Add.
		/// </summary>
		internal override TimeSpan MaxEntryTime
		{
			get { return TimeSpan.FromDays(31); }
		}
	}
}
