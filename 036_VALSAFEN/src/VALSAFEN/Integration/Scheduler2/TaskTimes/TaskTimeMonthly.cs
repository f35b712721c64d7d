using System;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.SDK.Contracts.Scheduling;
using VALSAFEN.Integration.Scheduler2.Settings;
using Trigger = Microsoft.Win32.TaskScheduler.Trigger;

namespace VALSAFEN.Integration.Scheduler2.TaskTimes {
	/// <summary>
	/// Task defined by the monthly period
	/// </summary>
	public sealed class TaskTimeMonthly : TaskTimeBase {
		/// <summary>
		/// <see cref="TaskTimeMonthly"/>
		/// </summary>
		/// <param name="startTime"><see cref="StartTime"/></param>
		/// <param name="dayOfMonth"><see cref="DayOfMonth"/></param>
		/// <param name="months"><see cref="Months"/></param>
		/// <param name="endTime"><see cref="EndTime"/></param>
		public TaskTimeMonthly(DateTime startTime, int dayOfMonth, MonthsOfTheYear months = MonthsOfTheYear.AllMonths, DateTime endTime = new DateTime()) {
			// The task runs on one day of the month at the start time's clock, only in the chosen
			// months. The defaults cover every month and set no end.
			StartTime = startTime.ToUnspecified();
			DayOfMonth = dayOfMonth;
			EndTime = endTime.ToUnspecified();
			Months = months;
		}

		/// <summary>
		/// <see cref="Frequency.Monthly"/>
		/// </summary>
		public override Frequency TaskFrequency => Frequency.Monthly;

		/// <summary>
		/// is date-time of starting task
		/// </summary>
		public DateTime StartTime { get; }

		/// <summary>
		/// is date-time of ending task
		/// </summary>
		public DateTime EndTime { get; }

		/// <summary>
		/// Day of monthto start the job
		/// </summary>
		public Int32 DayOfMonth { get; }

		/// <summary>
		/// <see cref="TaskTimeBase.IsValid"/>
		/// </summary>
		public override bool IsValid {
			get {
				// A default end time means the schedule never stops, so there is nothing to
				// compare.
				if (EndTime != default(DateTime)) {
					// An end at the same time of day as the start is rejected whatever its date,
					// for example start 23:00 and end 23:00 a month later.
					if (StartTime.Hour == EndTime.Hour && StartTime.Minute == EndTime.Minute) {
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// is list of months in which the job will are going to be run.
		/// </summary>
		public MonthsOfTheYear Months { get; }

		/// <summary>
		/// <see cref="Object.ToString"/>
		/// </summary>
		/// <returns>see <see cref="Object.ToString"/></returns>
		public override String ToString() { return String.Format(Properties.Resources.TaskTime_ProtectMonthly, DayOfMonth, StartTime.ToString(SchedulingSettings.TimeFormat)); }

		/// <summary>
		/// <see cref="TaskTimeBase.GetTrigger"/>
		/// </summary>
		/// <returns>see <see cref="TaskTimeBase.GetTrigger"/></returns>
		public override Trigger GetTrigger() {
			// The end time is not placed on the trigger; callers obtain it through GetTaskEndTime.
			return new MonthlyTrigger(DayOfMonth, Months) {
				StartBoundary = StartTime,
				RandomDelay = RandomDelay
			};
		}

		/// <summary>
		/// <see cref="TaskTimeBase.GetTaskEndTime"/>
		/// </summary>
		/// <returns>endTime for monthly task</returns>
		public override DateTime GetTaskEndTime() { return EndTime; }

		#region IEquatable members

		/// <summary>
		/// Equality uses the day, the end time, and the start's hour and minute. The start's date
		/// and the Months set do not take part, and GetHashCode hashes the same fields.
		/// </summary>
		private Boolean Equals(TaskTimeMonthly other) => DayOfMonth == other.DayOfMonth && EndTime.Equals(other.EndTime) &&
														 StartTime.Hour.Equals(other.StartTime.Hour) && StartTime.Minute.Equals(other.StartTime.Minute);

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="object"/>.
		/// </returns>
		public override Int32 GetHashCode() {
			unchecked {
				var hashCode = DayOfMonth;
				hashCode = (hashCode * 397) ^ (EndTime.GetHashCode());
				hashCode = (hashCode * 397) ^ StartTime.Hour.GetHashCode();
				hashCode = (hashCode * 397) ^ StartTime.Minute.GetHashCode();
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

			return Equals((TaskTimeMonthly)obj);
		}

		#endregion

		#region Cast
		/// <summary>
		/// Perform a cast from a local <see cref="TaskTimeMonthly"/> to WCF <see cref="TaskTimeMonthlyContract"/>.
		/// </summary>
		/// <param name="taskTimeMonthly">Task time monthly to be converted</param>
		/// <returns>Returns converted <see cref="TaskTimeMonthlyContract"/></returns>
		public static explicit operator TaskTimeMonthlyContract(TaskTimeMonthly taskTimeMonthly) {
			if (taskTimeMonthly == null) {
				return null;
			}

			return new TaskTimeMonthlyContract {
				StartTime = taskTimeMonthly.StartTime,
				DayOfMonth = taskTimeMonthly.DayOfMonth,
				EndTime = taskTimeMonthly.EndTime,
				Months = (VALSAFEN.SDK.Contracts.DataContracts.Enums.Months)taskTimeMonthly.Months
			};
		}

		/// <summary>
		/// Perform a cast from a WCF <see cref="TaskTimeMonthlyContract"/> to local <see cref="TaskTimeMonthly"/>.
		/// </summary>
		/// <param name="taskTimeContract">Task time monthly contract to be converted</param>
		/// <returns>Returns converted <see cref="TaskTimeMonthly"/></returns>
		public static explicit operator TaskTimeMonthly(TaskTimeMonthlyContract taskTimeContract) {
			if (taskTimeContract == null) {
				return null;
			}

			// The contract's months value is converted through its integer value, so both month
			// enums must assign the same bit to each month.
			return new TaskTimeMonthly(taskTimeContract.StartTime, taskTimeContract.DayOfMonth, (MonthsOfTheYear)(Int32)taskTimeContract.Months, taskTimeContract.EndTime);
		}
		#endregion
	}
}
