using System;
using VALSAFEN.SDK.Contracts.Scheduling;
using VALSAFEN.Integration.Scheduler2.Settings;
using Trigger = Microsoft.Win32.TaskScheduler.Trigger;
using Microsoft.Win32.TaskScheduler;

namespace VALSAFEN.Integration.Scheduler2.TaskTimes {
	/// <summary>
	/// Task defined by the daily period
	/// </summary>
	public sealed class TaskTimeDaily : TaskTimeBase {

		/// <summary>
		/// Only the hour and minute of the start time take part in equality and in IsValid. Its
		/// date matters only as the trigger's start boundary.
		/// </summary>
		private readonly DateTime _startTime;
		private readonly short _daysInterval;
		private readonly string _timeFormat;
		/// <summary>
		/// This is the one-day interval. ToString switches to the shorter text for it, and the
		/// contract cast raises smaller intervals up to it.
		/// </summary>
		private const Int32 EveryDayInterval = 1;

		/// <summary>
		/// Build a daily task which repeats every <see cref="EveryDayInterval"/> days
		/// </summary>
		/// <param name="startTime">is starting time</param>
		/// <param name="timeFormat">The time format used to display starting and/or ending times.</param>
		/// <param name="endTime">is optional endTime, it will not stop if not set</param>
		public TaskTimeDaily(DateTime startTime, String timeFormat, DateTime endTime = new DateTime()) {
			Guard.AgainstNullOrEmpty(timeFormat, nameof(timeFormat));

			_daysInterval = EveryDayInterval;
			_startTime = startTime.ToUnspecified();
			EndTime = endTime.ToUnspecified();
			_timeFormat = timeFormat;
		}

		/// <summary>
		/// Build a daily task,
		/// </summary>
		/// <param name="startTime">is starting time</param>
		/// <param name="daysInterval">is repetition interval in days</param>
		/// <param name="timeFormat">The time format used to display starting and/or ending times.</param>
		/// <param name="endTime">is optional endTime, it will not stop if not set</param>
		public TaskTimeDaily(DateTime startTime, short daysInterval, String timeFormat, DateTime endTime = new DateTime()) {
			Guard.AgainstNullOrEmpty(timeFormat, nameof(timeFormat));

			_daysInterval = daysInterval;
			_startTime = startTime.ToUnspecified();
			_timeFormat = timeFormat;
			EndTime = endTime.ToUnspecified();
		}

		/// <summary>
		/// <see cref="Frequency.Daily"/>
		/// </summary>
		public override Frequency TaskFrequency => Frequency.Daily;

		/// <summary>
		/// is starting time
		/// </summary>
		public DateTime StartTime {
			get {
				return _startTime;
			}
		}

		/// <summary>
		/// is optional endTime, it will not stop if not set
		/// </summary>
		public DateTime EndTime {
			get;
			private set;
		}


		/// <summary>
		/// is repetition interval in days
		/// </summary>
		public Int16 DaysInterval {
			get {
				return _daysInterval;
			}
		}


		/// <summary>
		/// <see cref="Object.ToString"/>
		/// </summary>
		/// <returns>see <see cref="Object.ToString"/></returns>
		public override String ToString() {
			// An interval of 1 gives the plain daily text. Any other interval, for example 3, is
			// passed as the first format argument, so the text can state every 3 days.
			return _daysInterval != EveryDayInterval ?
				String.Format(Properties.Resources.TaskTime_ProtectDailyEx, _daysInterval, _startTime.ToString(_timeFormat)) :
				String.Format(Properties.Resources.TaskTime_ProtectDaily, _startTime.ToString(_timeFormat));
		}

		/// <summary>
		/// <see cref="TaskTimeBase.GetTrigger"/>
		/// </summary>
		/// <returns><see cref="TaskTimeBase.GetTrigger"/></returns>
		public override Trigger GetTrigger() {
			// The end time is not placed on the trigger; callers obtain it through GetTaskEndTime.
			return new DailyTrigger(_daysInterval) { StartBoundary = _startTime, RandomDelay = RandomDelay };
		}

		/// <summary>
		/// <see cref="TaskTimeBase.GetTaskEndTime"/>
		/// </summary>
		/// <returns>endTime for daily task</returns>
		public override DateTime GetTaskEndTime() { return EndTime; }

		/// <summary>
		/// <see cref="TaskTimeBase.IsValid"/>
		/// </summary>
		public override bool IsValid {
			get {
				// A default end time means the schedule never stops, so there is nothing to
				// compare.
				if (EndTime != default(DateTime)) {
					// An end at the same time of day as the start is rejected whatever its date,
					// for example start 02:30 and end 02:30 the next day.
					if (StartTime.Hour == EndTime.Hour && StartTime.Minute == EndTime.Minute) {
						return false;
					}
				}
				return true;
			}
		}


		#region IEquatable members

		/// <summary>
		/// The start time compares by hour and minute only, so the same time of day on different
		/// dates counts as equal. GetHashCode hashes the same fields.
		/// </summary>
		private Boolean Equals(TaskTimeDaily other) => EndTime.Equals(other.EndTime) && _startTime.Hour.Equals(other._startTime.Hour) && _startTime.Minute.Equals(other._startTime.Minute) &&
													   String.Equals(_timeFormat, other._timeFormat) && _daysInterval == other._daysInterval;

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="object"/>.
		/// </returns>
		public override Int32 GetHashCode() {
			unchecked {
				var hashCode = EndTime.GetHashCode();
				hashCode = (hashCode * 397) ^ (_startTime.Hour.GetHashCode());
				hashCode = (hashCode * 397) ^ (_startTime.Minute.GetHashCode());
				hashCode = (hashCode * 397) ^ (_timeFormat?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (_daysInterval.GetHashCode());
				return hashCode;
			}
		}

		/// <summary>
		/// Determines whether the specified <see cref="object"/>, is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="object"/> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="object"/> is equal to this instance; otherwise, <c>false</c>.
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

			return Equals((TaskTimeDaily)obj);
		}

		#endregion

		#region Cast
		/// <summary>
		/// Perform a cast from a local <see cref="TaskTimeDaily"/> to WCF <see cref="TaskTimeDailyContract"/>.
		/// </summary>
		/// <param name="taskTimeDaily">Task time daily to be converted</param>
		/// <returns>Returns converted <see cref="TaskTimeDailyContract"/></returns>
		public  static explicit operator TaskTimeDailyContract(TaskTimeDaily taskTimeDaily) {
			if (taskTimeDaily == null) {
				return null;
			}

			// The contract carries no time format; the reverse cast takes it from
			// SchedulingSettings.
			return new TaskTimeDailyContract {
				StartTime = taskTimeDaily.StartTime,
				DaysInterval = taskTimeDaily.DaysInterval,
				EndTime = taskTimeDaily.EndTime
			};
		}

		/// <summary>
		/// Perform a cast from a WCF <see cref="TaskTimeDailyContract"/> to local <see cref="TaskTimeDaily"/>.
		/// </summary>
		/// <param name="taskTimeDailyContract">Task time daily contract to be converted</param>
		/// <returns>Returns converted <see cref="TaskTimeDaily"/></returns>
		public static explicit operator TaskTimeDaily(TaskTimeDailyContract taskTimeDailyContract) {
			if (taskTimeDailyContract == null) {
				return null;
			}

			// Math.Max lifts a zero or negative interval from the contract to one day, so a
			// schedule built from a contract never has an interval below one.
			return new TaskTimeDaily(taskTimeDailyContract.StartTime,
									 Math.Max((short)EveryDayInterval, taskTimeDailyContract.DaysInterval),
									 SchedulingSettings.TimeFormat,
									 taskTimeDailyContract.EndTime);
		}
		#endregion
	}
}
