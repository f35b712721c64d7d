using System;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.SDK.Contracts.Scheduling;
using VALSAFEN.Integration.Scheduler2.Settings;
using Trigger = Microsoft.Win32.TaskScheduler.Trigger;

namespace VALSAFEN.Integration.Scheduler2.TaskTimes {
	/// <summary>
	/// Task defined by the hourly period
	/// </summary>
	public sealed class TaskTimeHourly : TaskTimeBase {
		/// <summary>
		/// Start and end stay at their default values when the schedule is built from the interval
		/// alone, and GetTrigger then leaves those boundaries unset.
		/// </summary>
		private readonly DateTime _startTime;
		private readonly Int32 _hourInterval;
		private readonly DateTime _endTime;

		/// <summary>
		/// Builds a hourly task from the hourly period
		/// 
		/// daily basis, to run once per [hourInterval] hours
		/// </summary>
		/// <param name="hourInterval">is how often to repeat protection</param>
		public TaskTimeHourly(Int32 hourInterval) {
			_hourInterval = hourInterval;
		}

		/// <summary>
		/// Builds a hourly which begins at specified time,
		/// </summary>
		/// <param name="startTime">task start datetime</param>
		/// <param name="hourInterval">task run interval in hours</param>
		/// <param name="endTime">task end datetime</param>
		public TaskTimeHourly(DateTime startTime, Int32 hourInterval, DateTime endTime = new DateTime()) : this(hourInterval) {
			_startTime = startTime.ToUnspecified();
			_endTime = endTime.ToUnspecified();
		}

		/// <summary>
		/// <see cref="Frequency.Hourly"/>
		/// </summary>
		public override Frequency TaskFrequency => Frequency.Hourly;

		/// <summary>
		/// is how often to repeat protection.
		/// </summary>
		public Int32 HourInterval {
			get {
				return _hourInterval;
			}
		}

		/// <summary>
		/// <see cref="Object.ToString"/>
		/// </summary>
		/// <returns>see <see cref="Object.ToString"/></returns>
		public override String ToString() {
			return String.Format(Properties.Resources.TaskTime_ProtectHourly, _hourInterval);
		}

		/// <summary>
		/// <see cref="TaskTimeBase.GetTrigger"/>
		/// </summary>
		/// <returns>see <see cref="TaskTimeBase.GetTrigger"/></returns>
		public override Trigger GetTrigger() {
			// A daily trigger repeated across a full day gives the hourly runs. With an interval
			// of 4, Repetition.Interval is 240 minutes, which gives six runs per day counted from
			// the start time.
			var hourlyTrigger = new DailyTrigger {
				Repetition = {
					Duration = TimeSpan.FromDays(1),
					Interval = TimeSpan.FromMinutes(_hourInterval * 60)
				}
			};
			// Default values are skipped, so a default date never becomes a start or end boundary.
			if (_startTime != default(DateTime)) {
				hourlyTrigger.StartBoundary = _startTime;
			}

			if (_endTime != default(DateTime)) {
				hourlyTrigger.EndBoundary = _endTime;
			}

			hourlyTrigger.RandomDelay = RandomDelay;

			return hourlyTrigger;
		}

		/// <summary>
		/// <see cref="TaskTimeBase.GetTaskEndTime"/>
		/// </summary>
		/// <returns>always <see cref="DateTime.MinValue"/> for hourly task</returns>
		public override DateTime GetTaskEndTime() {
			// The end time reaches the scheduler through the trigger's EndBoundary, not through
			// this method.
			return DateTime.MinValue;
		}

		/// <summary>
		/// <see cref="TaskTimeBase.IsValid"/>
		/// </summary>
		public override bool IsValid => true;

		/// <summary>
		/// Starting time
		/// </summary>
		public DateTime StartTime => _startTime;

		/// <summary>
		/// Ending time
		/// </summary>
		public DateTime EndTime => _endTime;


		#region IEquatable members

		/// <summary>
		/// Only the interval takes part in equality, and GetHashCode returns the interval itself to
		/// match.
		/// </summary>
		private Boolean Equals(TaskTimeHourly other) => _hourInterval == other._hourInterval;

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="object" />.
		/// </returns>
		public override Int32 GetHashCode() => _hourInterval;

		/// <summary>
		/// Determines whether the specified <see cref="object" />, is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override Boolean Equals(Object obj) {
			if (ReferenceEquals(null, obj)) {
				return false;
			}

			if (ReferenceEquals(this, obj)) {
				return true;
			}

			if (obj.GetType() != GetType()) {
				return false;
			}

			return Equals((TaskTimeHourly)obj);
		}

		#endregion

		#region Cast
		/// <summary>
		/// Perform a cast from a local <see cref="TaskTimeHourly"/> to WCF <see cref="TaskTimeHourlyContract"/>.
		/// </summary>
		/// <param name="taskTimeHourly">Task time hourly to be converted</param>
		/// <returns>Returns converted <see cref="TaskTimeHourlyContract"/></returns>
		public static explicit operator TaskTimeHourlyContract(TaskTimeHourly taskTimeHourly) {
			if (taskTimeHourly == null) {
				return null;
			}

			return new TaskTimeHourlyContract {
				StartTime = taskTimeHourly.StartTime,
				HourInterval = taskTimeHourly.HourInterval,
				EndTime = taskTimeHourly.EndTime
			};
		}

		/// <summary>
		/// Perform a cast from a WCF <see cref="TaskTimeHourlyContract"/> to local <see cref="TaskTimeHourly"/>.
		/// </summary>
		/// <param name="taskTimeHourlyContract">Task time hourly contract to be converted</param>
		/// <returns>Returns converted <see cref="TaskTimeHourly"/></returns>
		public static explicit operator TaskTimeHourly(TaskTimeHourlyContract taskTimeHourlyContract) {
			if (taskTimeHourlyContract == null) {
				return null;
			}

			// Start and end from the contract go through the constructor, so they pass through
			// ToUnspecified like any other input.
			return new TaskTimeHourly(taskTimeHourlyContract.StartTime, taskTimeHourlyContract.HourInterval, taskTimeHourlyContract.EndTime);
		}
		#endregion
	}
}
