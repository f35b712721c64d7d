/*
 * Describes a task that runs exactly once at the date and time given to the constructor: it
 * reports Frequency.Once, builds a RunOnceTrigger from that moment, and formats it for display.
 */
using System;
using DorbeVex.Integration.Scheduler;

namespace CalnoNo.TaskSheduler
{
	
	/// <summary>
	/// Summary description for TaskTimeOnce.
	/// </summary>
	public class TaskTimeOnce : TaskTimeBase
	{
		private DateTime _runDateTime;

		public TaskTimeOnce(DateTime runDateTime)
		{
			_runDateTime = runDateTime;
		}

		#region TaskTimeBase members 

		public override Frequency TaskFrequency
		{
			get 
			{				
				return Frequency.Once;
			}
		}

		public override Trigger GetTrigger()
		{	
			RunOnceTrigger trigger= new RunOnceTrigger(_runDateTime);
			return trigger;
		}
		
		public override string ToString()
		{			
			return String.Format(DorbeVex.Common.Resources.TaskTime_ProtectOnce, _runDateTime);
		}
		
		public override string ToShortString()
		{
			return DorbeVex.Common.Resources.TaskTime_Once;
		}

		/// <summary>
		/// A single run has no earlier occurrence, so DateTime.MinValue comes back whatever next
		/// run time is passed.
		/// </summary>
		protected override DateTime GetPrevRunTime(DateTime nextRunTime)
		{
			return DateTime.MinValue;
		}	
		#endregion
	}
}
