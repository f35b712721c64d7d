/*
 * Weekly periodic schedule of WeeklyScheduleEntry items that gives its base class a maximum entry
 * time of seven days.
 */
using System;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
	public class WeeklySchedule : PeriodicSchedule<WeeklyScheduleEntry>
	{
		public WeeklySchedule() : base(JalderiaSchedulePeriod.Weekly)
		{
		}

		internal override TimeSpan MaxEntryTime
		{
			get { return TimeSpan.FromDays(7); }
		}
	}
}
