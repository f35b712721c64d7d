using System;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.SDK.Contracts.Scheduling;
using VALSAFEN.Integration.Scheduler2.Settings;
using Trigger = Microsoft.Win32.TaskScheduler.Trigger;

namespace VALSAFEN.Integration.Scheduler2.TaskTimes {
	/// <summary>
	/// Task defined by the monthly period and day of week
	/// </summary>
	public sealed class TaskTimeMonthlyDow : TaskTimeBase {
		/// <summary>
		/// <see cref="TaskTimeMonthlyDow"/>
		/// </summary>
		/// <param name="startTime"><see cref="StartTime"/></param>
		/// <param name="dayOfWeek"><see cref="DayOfWeek"/></param>
		/// <param name="months"><see cref="Months"/></param>
		public TaskTimeMonthlyDow(DateTime startTime, DaysOfTheWeek dayOfWeek, MonthsOfTheYear months = MonthsOfTheYear.AllMonths) {
			// The task runs on one weekday in the first week of each chosen month. It has no end
			// time, so GetTaskEndTime returns MinValue and IsValid has nothing to check.
			StartTime = startTime.ToUnspecified();
			DayOfWeek = dayOfWeek;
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
		/// is the day-of-week when to run the job
		/// </summary>
		public DaysOfTheWeek DayOfWeek { get; }


		/// <summary>
		/// is list of months in which the job will are going to be run.
		/// </summary>
		public MonthsOfTheYear Months { get; }

		/// <summary>
		/// <see cref="Object.ToString"/>
		/// </summary>
		/// <returns>see <see cref="Object.ToString"/></returns>
		public override String ToString() { return String.Format(Properties.Resources.TaskTime_ProtectMonthly, DayOfWeek, StartTime.ToString(SchedulingSettings.TimeFormat)); }

		/// <summary>
		/// <see cref="TaskTimeBase.GetTrigger"/>
		/// </summary>
		/// <returns>see <see cref="TaskTimeBase.GetTrigger"/></returns>
		public override Trigger GetTrigger() => new MonthlyDOWTrigger(DayOfWeek, Months, WhichWeek.FirstWeek) { StartBoundary = StartTime, RandomDelay = RandomDelay };

		/// <summary>
		/// <see cref="TaskTimeBase.GetTaskEndTime"/>
		/// </summary>
		/// <returns>always <see cref="DateTime.MinValue"/> for monthly dow task</returns>
		public override DateTime GetTaskEndTime() { return DateTime.MinValue; }

		/// <summary>
		/// <see cref="TaskTimeBase.IsValid"/>
		/// </summary>
		public override bool IsValid => true;

		#region IEquatable members
		/// <summary>
		/// Equality uses the weekday and the start's hour and minute only. The start's date and the
		/// Months set do not take part.
		/// </summary>
		private Boolean Equals(TaskTimeMonthlyDow other) => DayOfWeek == other.DayOfWeek && StartTime.Hour.Equals(other.StartTime.Hour) && StartTime.Minute.Equals(other.StartTime.Minute);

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

			return Equals((TaskTimeMonthlyDow)obj);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="object"/>.
		/// </returns>
		public override Int32 GetHashCode() {
			unchecked {
				// The weekday's flag value seeds the hash, matching the fields that Equals
				// compares.
				var hashCode = (Int32)DayOfWeek;
				hashCode = (hashCode * 397) ^ (StartTime.Hour.GetHashCode());
				hashCode = (hashCode * 397) ^ (StartTime.Minute.GetHashCode());
				return hashCode;
			}
		}
		#endregion

		#region Cast
		/// <summary>
		/// Perform a cast from a local <see cref="TaskTimeMonthlyDow"/> to WCF <see cref="TaskTimeMonthlyDowContract"/>.
		/// </summary>
		/// <param name="taskTimeMonthlyDow">Task time monthly to be converted</param>
		/// <returns>Returns converted <see cref="TaskTimeMonthlyDowContract"/></returns>
		public static explicit operator TaskTimeMonthlyDowContract(TaskTimeMonthlyDow taskTimeMonthlyDow) {
			if (taskTimeMonthlyDow == null) {
				return null;
			}

			// The contract names the weekday Weekday and carries no end time.
			return new TaskTimeMonthlyDowContract {
				StartTime = taskTimeMonthlyDow.StartTime,
				Weekday = (Weekday)taskTimeMonthlyDow.DayOfWeek,
				Months = (VALSAFEN.SDK.Contracts.DataContracts.Enums.Months)taskTimeMonthlyDow.Months
			};
		}

		/// <summary>
		/// Perform a cast from a WCF <see cref="TaskTimeMonthlyDowContract"/> to local <see cref="TaskTimeMonthlyDow"/>.
		/// </summary>
		/// <param name="taskTimeMonthlyDowContract">Task time monthly contract to be converted</param>
		/// <returns>Returns converted <see cref="TaskTimeMonthlyDow"/></returns>
		public static explicit operator TaskTimeMonthlyDow(TaskTimeMonthlyDowContract taskTimeMonthlyDowContract) {
			if (taskTimeMonthlyDowContract == null) {
				return null;
			}

			// The months value is converted through its integer value, so both month enums must
			// assign the same bit to each month.
			return new TaskTimeMonthlyDow(taskTimeMonthlyDowContract.StartTime, (DaysOfTheWeek)taskTimeMonthlyDowContract.Weekday, (MonthsOfTheYear)(Int32)taskTimeMonthlyDowContract.Months);
		}
		#endregion
	}
}
