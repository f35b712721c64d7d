/*
 * Converts schedule descriptions into and out of TaskTimeBase subtypes. The sources and targets
 * are Task Scheduler triggers, remote backup policies, backup schedule settings, stored
 * BackupSchedule records and service contracts. The static CreateTaskTime overloads pick a subtype
 * from the trigger or schedule type and pass along the start time, interval, day and month fields.
 * ToBackupSchedule and the two explicit operators convert back out. Throughout, an end time equal
 * to default(DateTime) means there is no end time, both when building from inputs and when
 * ToBackupSchedule sets EndTimeEnabled. Subtypes supply the trigger, end time, frequency and
 * validity through the abstract members.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using Microsoft.Win32.TaskScheduler;
using Trigger = Microsoft.Win32.TaskScheduler.Trigger;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Shedule;
using VALSAFEN.Contracts.Pelnotia.Policy;
using VALSAFEN.Integration.Scheduler2.Settings;
using VALSAFEN.Integration.Scheduler2.TaskTriggers;
using VALSAFEN.SDK.Contracts.Faults;
using VALSAFEN.SDK.Contracts.Scheduling;
using VALSAFEN.SDK.DataAccess.Schedule;
using VALSAFEN.SharedContext;
using VALSAFEN.SharedContext.Extensions;
using VALSAFEN.SharedEverywhere;

namespace VALSAFEN.Integration.Scheduler2.TaskTimes {
    /// <summary>
    ///     Describes a scheduling time. It's derives from the AbstractTaskTrigger class and intends to be its replacement.
    ///     Do not mix them unless absolutely necessary.
    /// </summary>
    /// <remarks>
    ///     This class does NOT inherit from the DateTime class, as opposed to its predecessor. It merely contains the
    ///     DateTime object. It's intended to signify time of the day, while the date should be accounted for with the
    ///     task trigger.
    /// </remarks>
    /// <seealso cref="TaskTriggerSingle" />
    /// <seealso cref="TaskTimeOnce" />
    /// <seealso cref="TaskTimeHourly" />
    /// <seealso cref="TaskTimeDaily" />
    /// <seealso cref="TaskTimeWeekly" />
    /// <seealso cref="TaskTimeMonthly" />
    /// <seealso cref="TaskTimeMonthlyDow" />
    public abstract class TaskTimeBase : TaskTriggerSingle {

        #region Construction

        protected TaskTimeBase() {
        }

        #endregion

        #region Properties

        public abstract Frequency TaskFrequency { get; }

        #endregion

        /// <summary>
        /// Builds a time from a Task Scheduler trigger by dispatching on TriggerType.
        /// taskParameters is read only for an end time, through
        /// SchedulingSettings.GetEndTimeFromString. Every result except the hourly one copies the
        /// trigger's RandomDelay.
        /// </summary>
        public static TaskTimeBase CreateTaskTime(Trigger trigger,
                                                 string taskParameters = null) {
            Guard.AgainstNull(trigger, "trigger");

            if ( trigger.TriggerType == TaskTriggerType.Daily ) {
                var dailyTrigger = (DailyTrigger)trigger;

                // A daily trigger that has a repetition interval is read back as hourly. The
                // interval in minutes is divided by 60 and truncated, so 180 minutes gives 3 and
                // 90 minutes gives 1. Only that hour count is passed on, not the start boundary,
                // the days interval or the random delay.
                if ( dailyTrigger.Repetition.Interval.TotalMinutes > 0 )
                    return new TaskTimeHourly((int)(dailyTrigger.Repetition.Interval.TotalMinutes / 60));

                // Without repetition, the trigger becomes a plain daily time that keeps the start
                // boundary and days interval.
                return new TaskTimeDaily(dailyTrigger.StartBoundary.ToUnspecified(), dailyTrigger.DaysInterval,
                                         SchedulingSettings.TimeFormat, SchedulingSettings.GetEndTimeFromString( taskParameters )) {RandomDelay = dailyTrigger.RandomDelay};
            }

            // A weekly trigger keeps its days-of-week flags and weeks interval.
            if ( trigger.TriggerType == TaskTriggerType.Weekly ) {
                var weeklyTrigger = (WeeklyTrigger)trigger;

                return new TaskTimeWeekly(weeklyTrigger.StartBoundary.ToUnspecified(),
                                          weeklyTrigger.DaysOfWeek,
                                          weeklyTrigger.WeeksInterval,
                                          SchedulingSettings.GetEndTimeFromString(taskParameters))
                {
                    RandomDelay = weeklyTrigger.RandomDelay
                };
            }

            if ( trigger.TriggerType == TaskTriggerType.Monthly ) {
                var monthlyTrigger = (MonthlyTrigger)trigger;

                // Only the first entry of DaysOfMonth is used, so a trigger set for several days
                // comes back with one. An empty array throws IndexOutOfRangeException here.
                return new TaskTimeMonthly(monthlyTrigger.StartBoundary.ToUnspecified(),
                                           monthlyTrigger.DaysOfMonth[0],
                                           monthlyTrigger.MonthsOfYear,
                                           SchedulingSettings.GetEndTimeFromString(taskParameters))
                {
                    RandomDelay = monthlyTrigger.RandomDelay
                };
            }

            if ( trigger.TriggerType == TaskTriggerType.MonthlyDOW ) {
                var monthlyDowTrigger = (MonthlyDOWTrigger)trigger;

                // The trigger's months are kept. A monthly day-of-week time has no end time of its
                // own, so none is taken from taskParameters.
                return new TaskTimeMonthlyDow(monthlyDowTrigger.StartBoundary.ToUnspecified(),
                                              monthlyDowTrigger.DaysOfWeek, monthlyDowTrigger.MonthsOfYear) {
                    RandomDelay = monthlyDowTrigger.RandomDelay
                };
            }

            // Any other trigger type has no TaskTimeBase counterpart in this method.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns null rather than throwing when there is no policy or scheduled backups are
        /// turned off, so callers must handle a null time.
        /// </summary>
        public static TaskTimeBase CreateTaskTime(AccountBackupPolicyInfo remotePolicy) {
            if ( remotePolicy == null || !remotePolicy.RunScheduledBackup )
                return null;

            var startTime = remotePolicy.ScheduledTime.AsLocalTime();
            // default(DateTime) marks that there is no end time. ToBackupSchedule reads the same
            // marker back as EndTimeEnabled false.
            var endTime = remotePolicy.UseEndTime ? remotePolicy.ScheduledEndTime.AsLocalTime() : default(DateTime);

            switch ( remotePolicy.ScheduleType ) {
                case BackupPolicyScheduleType.Monthly:
                    // A policy carries a single day of the month and no month selection, so all
                    // months are used.
                    return new TaskTimeMonthly(startTime, remotePolicy.ScheduledDayOfTheMonth, MonthsOfTheYear.AllMonths, endTime);

                case BackupPolicyScheduleType.Weekly:
                    return new TaskTimeWeekly(startTime, remotePolicy.ScheduledDayOfTheWeek, endTime);

                case BackupPolicyScheduleType.Daily:
                    return new TaskTimeDaily(startTime, SchedulingSettings.TimeFormat, endTime);

                case BackupPolicyScheduleType.Hourly:
                    // Only the hour count, cast to int, is passed here. The startTime and endTime
                    // computed above are not used for hourly policies.
                    return new TaskTimeHourly((int)remotePolicy.ScheduledHoursBetweenRuns);

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Settings carry no end time, so every branch passes default(DateTime). ScheduledTime is
        /// used as given, without the AsLocalTime conversion the other overloads apply. Unlike the
        /// policy overload, the hourly case keeps the start time. An unknown type throws
        /// InvalidEnumArgumentException naming the value rather than NotSupportedException.
        /// </summary>
        public static TaskTimeBase CreateTaskTime(BackupScheduleSettingsInfo schedule) {
            Guard.AgainstNull(schedule, "schedule");

            var time = schedule.ScheduledTime;

            switch ( schedule.ScheduleType ) {
                case BackupPolicyScheduleType.Monthly:
                    return new TaskTimeMonthly(time, schedule.ScheduledDayOfTheMonth, MonthsOfTheYear.AllMonths, default(DateTime));

                case BackupPolicyScheduleType.Weekly:
                    return new TaskTimeWeekly(time, schedule.ScheduledDayOfTheWeek, default(DateTime));

                case BackupPolicyScheduleType.Daily:
                    return new TaskTimeDaily(time, SchedulingSettings.TimeFormat, default(DateTime));

                case BackupPolicyScheduleType.Hourly:
                    return new TaskTimeHourly(time, (int)schedule.ScheduledHoursBetweenRuns, default(DateTime));

                default:
                    throw new InvalidEnumArgumentException($"Unknown schedule type {schedule.ScheduleType}");
            }
        }

        /// <summary>
        /// Rebuilds a time from a stored BackupSchedule. For the four kinds that ToBackupSchedule
        /// writes, this is its inverse. ScheduleTypeId is an int, so each case compares it against
        /// a ScheduledTypeEnum value cast to int.
        /// </summary>
        public static TaskTimeBase CreateTaskTime(BackupSchedule backupSchedule) {
            TaskTimeBase taskTime;

            var startTime = backupSchedule.StartTime.AsLocalTime();
            // A disabled end time becomes default(DateTime), the same marker the other factories
            // use.
            var endTime = backupSchedule.EndTimeEnabled ? backupSchedule.EndTime.AsLocalTime() : default(DateTime);

            switch ( backupSchedule.ScheduleTypeId ) {
                case (int)ScheduledTypeEnum.Hourly:
                    taskTime = new TaskTimeHourly(startTime, backupSchedule.HourlyPeriod, endTime);
                    break;
                case (int)ScheduledTypeEnum.Daily:
                    taskTime = new TaskTimeDaily(startTime, SchedulingSettings.TimeFormat, endTime);
                    break;
                case (int)ScheduledTypeEnum.Weekly:
                    taskTime = new TaskTimeWeekly(startTime, backupSchedule.WeeklyDayOfWeek, endTime);
                    break;
                case (int)ScheduledTypeEnum.Monthly:
                    // A null MonthsFlagsInt falls back to all months. A stored value is cast
                    // straight to MonthsOfTheYear flags, matching the (int)monthly.Months that
                    // ToBackupSchedule writes.
                    taskTime = new TaskTimeMonthly(startTime, backupSchedule.MonthlyDayNumber, (MonthsOfTheYear)backupSchedule.MonthsFlagsInt.GetValueOrDefault((int)MonthsOfTheYear.AllMonths), endTime);
                    break;

                default:
                    // Ids outside the four handled kinds throw here.
                    throw new NotSupportedException();
            }

            return taskTime;
        }

        /// <summary>
        /// Flattens this time into a BackupSchedule by testing its runtime type against each kind
        /// in turn. Only hourly, daily, weekly and monthly times fill fields, so a TaskTimeOnce or
        /// TaskTimeMonthlyDow gets only the fallback start and end times set below.
        /// </summary>
        public BackupSchedule ToBackupSchedule() {
            var backupSchedule = new BackupSchedule();

            var hour = this as TaskTimeHourly;
            if ( hour != null ) {
                backupSchedule.ScheduleTypeId = (int)ScheduledTypeEnum.Hourly;
                backupSchedule.HourlyPeriod = hour.HourInterval;
                backupSchedule.StartTime = hour.StartTime.ToUnspecified();
                backupSchedule.EndTime = hour.EndTime.ToUnspecified();
                // The end time counts as enabled only when it differs from default(DateTime), the
                // marker the factories pass when there is no end time.
                backupSchedule.EndTimeEnabled = hour.EndTime != default(DateTime);
            }
            else {
                var daily = this as TaskTimeDaily;
                if ( daily != null ) {
                    backupSchedule.ScheduleTypeId = (int)ScheduledTypeEnum.Daily;
                    backupSchedule.StartTime = daily.StartTime.ToUnspecified();
                    backupSchedule.EndTime = daily.EndTime.ToUnspecified();
                    backupSchedule.EndTimeEnabled = daily.EndTime != default(DateTime);
                }
                else {
                    var weekly = this as TaskTimeWeekly;
                    if ( weekly != null ) {
                        backupSchedule.ScheduleTypeId = (int)ScheduledTypeEnum.Weekly;
                        backupSchedule.StartTime = weekly.StartTime.ToUnspecified();
                        backupSchedule.EndTime = weekly.EndTime.ToUnspecified();
                        backupSchedule.EndTimeEnabled = weekly.EndTime != default(DateTime);

                        // Weekly and monthly schedules also carry their day fields, which
                        // CreateTaskTime(BackupSchedule) reads back.
                        backupSchedule.WeeklyDayOfWeek = weekly.DayOfWeek;
                    }
                    else {
                        var monthly = this as TaskTimeMonthly;
                        if ( monthly != null ) {
                            backupSchedule.ScheduleTypeId = (int)ScheduledTypeEnum.Monthly;
                            backupSchedule.StartTime = monthly.StartTime.ToUnspecified();
                            backupSchedule.EndTime = monthly.EndTime.ToUnspecified();
                            backupSchedule.EndTimeEnabled = monthly.EndTime != default(DateTime);

                            backupSchedule.MonthlyDayNumber = monthly.DayOfMonth;
                            // Month flags are stored as an int. CreateTaskTime(BackupSchedule)
                            // casts them back, and a null there means all months.
                            backupSchedule.MonthsFlagsInt = (int)monthly.Months;
                        }
                    }
                }
            }

            // Unset times are stored as DateTime.MinValue passed through ToUnspecified, the same
            // conversion applied to the times that are set. This runs after EndTimeEnabled has
            // been computed, so that flag stays false for a schedule without an end time.
            if ( backupSchedule.EndTime == default(DateTime) )
                backupSchedule.EndTime = DateTime.MinValue.ToUnspecified();

            if ( backupSchedule.StartTime == default(DateTime) )
                backupSchedule.StartTime = DateTime.MinValue.ToUnspecified();

            return backupSchedule;
        }

        /// <summary>
        /// Maps to the contract type for the runtime subtype, using that subtype's own conversion
        /// operator. A null argument fails every as-check and reaches the fault below, and so does
        /// any subtype not listed.
        /// </summary>
        public static explicit operator TaskTimeBaseContract(TaskTimeBase taskTime) {
            var taskTimeDaily = taskTime as TaskTimeDaily;
            if (taskTimeDaily != null)
                return (TaskTimeDailyContract)taskTimeDaily;

            var taskTimeHourly = taskTime as TaskTimeHourly;
            if (taskTimeHourly != null)
                return (TaskTimeHourlyContract)taskTimeHourly;

            var taskTimeMonthly = taskTime as TaskTimeMonthly;
            if (taskTimeMonthly != null)
                return (TaskTimeMonthlyContract)taskTimeMonthly;

            var taskTimeMonthlyDow = taskTime as TaskTimeMonthlyDow;
            if (taskTimeMonthlyDow != null)
                return (TaskTimeMonthlyDowContract)taskTimeMonthlyDow;

            var taskTimeOnce = taskTime as TaskTimeOnce;
            if (taskTimeOnce != null)
                return (TaskTimeOnceContract)taskTimeOnce;

            var taskTimeWeekly = taskTime as TaskTimeWeekly;
            if (taskTimeWeekly != null)
                return (TaskTimeWeeklyContract)taskTimeWeekly;

            // A FaultException carrying InvalidContractData lets a service caller receive the
            // failure as a typed fault.
            throw new FaultException<InvalidContractData>(new InvalidContractData { Message = "Unknown Scheduling Type." }, "Unknown Scheduling Type.");
        }

        /// <summary>
        /// The reverse mapping, dispatching on the contract's runtime type. A null argument or an
        /// unlisted contract type ends in the same fault.
        /// </summary>
        public static explicit operator TaskTimeBase(TaskTimeBaseContract taskTimeContract) {
            var taskTimeDailyContract = taskTimeContract as TaskTimeDailyContract;
            if (taskTimeDailyContract != null)
                return (TaskTimeDaily) taskTimeDailyContract;

            var taskTimeHourlyContract = taskTimeContract as TaskTimeHourlyContract;
            if (taskTimeHourlyContract != null)
                return (TaskTimeHourly)taskTimeHourlyContract;

            var taskTimeMonthlyContract = taskTimeContract as TaskTimeMonthlyContract;
            if (taskTimeMonthlyContract != null)
                return (TaskTimeMonthly)taskTimeMonthlyContract;

            var taskTimeMonthlyDowContract = taskTimeContract as TaskTimeMonthlyDowContract;
            if (taskTimeMonthlyDowContract != null)
                return (TaskTimeMonthlyDow)taskTimeMonthlyDowContract;

            var taskTimeOnceContract = taskTimeContract as TaskTimeOnceContract;
            if (taskTimeOnceContract != null)
                return (TaskTimeOnce)taskTimeOnceContract;

            var taskTimeWeeklyContract = taskTimeContract as TaskTimeWeeklyContract;
            if (taskTimeWeeklyContract != null)
                return (TaskTimeWeekly)taskTimeWeeklyContract;

            throw new FaultException<InvalidContractData>(new InvalidContractData { Message = "Unknown Scheduling Type." }, "Unknown Scheduling Type.");
        }

        #region Physical Methods

        /// <summary>
        ///     Returns the Trigger object with a time field set.
        /// </summary>
        public abstract Trigger GetTrigger();

        public abstract DateTime GetTaskEndTime();

        #endregion

        #region Validation Methods

        /// <summary>
        ///     Checks if the current values are valid.
        /// </summary>
        public abstract bool IsValid { get; }

        #endregion
        
        /// <summary>
        ///     Setting or getting given random delay for running the task.
        /// </summary>
        public TimeSpan RandomDelay { get; set; }
    }
}
