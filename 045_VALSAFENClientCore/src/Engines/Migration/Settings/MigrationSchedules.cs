/*
 * Turns the Task Scheduler tasks of one login into MigrationScheduleEntry records. For drops null
 * and unnamed tasks, then asks KindOf whether each task belongs to the login and what kind it is;
 * tasks of other logins get no entry. Each kept task records whether it forces a full backup,
 * whether it runs as a user rather than the local system account, its logon type as text and its
 * triggers. FromTrigger normalizes the triggers through WindowClose and Delay. The class keeps no
 * state besides its constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorbeVex.Client.Library.Core.TaskScheduler;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.Integration.Scheduler2.TaskTriggers;

namespace VALSAFEN.Client.Core.Engines.Migration.Settings
{
    /// <summary>
    /// Scheduler migration: classifies this account's Task Scheduler tasks and SERIALIZES
    /// their triggers.
    /// </summary>
    public static class MigrationSchedules
    {
        /// <summary>
        /// The same separator splits task names into fields in IsForAccount and builds the online
        /// backup task name in KindOf, so changing it changes both matching rules at once.
        /// </summary>
        private const string FieldSeparator = " - ";

        /// <summary>
        /// The identities of the local system account: a task running as one of them does
        /// not run as the user.
        /// </summary>
        private static readonly string[] ServiceIdentities = { "SYSTEM", "LOCALSYSTEM", "NT AUTHORITY\\SYSTEM", "S-1-5-18" };

        /// <summary>
        /// The ACCOUNT's scheduled tasks, classified by kind; tasks of other accounts are
        /// skipped.
        /// </summary>
        public static List<MigrationScheduleEntry> For(string login, IEnumerable<ScheduleTask> tasks)
        {
            Guard.AgainstNullOrEmpty(login, nameof(login));

            List<MigrationScheduleEntry> entries = new List<MigrationScheduleEntry>();

            // A null task list gives an empty list rather than null, so the Schedules section of a
            // collected document never comes back null.
            if (tasks == null)
            {
                return entries;
            }

            // Every later step reads the name, so a null task or a task without a name is skipped
            // before classification.
            foreach (ScheduleTask task in tasks.Where(item => item?.Name != null))
            {
                MigrationScheduleKind? kind = KindOf(task.Name, login);

                // A null kind means the login is not a field of the task name; an Unknown kind is
                // still kept.
                if (!kind.HasValue)
                {
                    continue;
                }

                // Triggers stays null when the task has none; null trigger results are filtered
                // out. The task's own EndTime is passed along because a monthly day-of-week
                // trigger takes its window from the task.
                entries.Add(new MigrationScheduleEntry
                {
                    Kind = kind.Value,
                    ForceFullBackup = IsForcedFull(task.Name),
                    RunsAsUser = RunsAsUser(task.UserId),
                    LogonType = task.LogonType.ToString(),
                    Triggers = task.Triggers?.Select(item => FromTrigger(item, task.EndTime)).Where(item => item != null).ToList()
                });
            }

            return entries;
        }

        private static MigrationScheduleKind? KindOf(string taskName, string login)
        {
            if (!IsForAccount(taskName, login))
            {
                return null;
            }

            // The checks run in order and the first match wins, so the two prefix checks take
            // precedence over the exact-name checks below them.
            if (taskName.StartsWith(ScheduledTaskNaming.ImageStreamPrefix + login, StringComparison.OrdinalIgnoreCase))
            {
                return MigrationScheduleKind.ImageStream;
            }

            if (taskName.StartsWith(ScheduledTaskNaming.BackupPolicyPrefix + login, StringComparison.OrdinalIgnoreCase))
            {
                return MigrationScheduleKind.BackupPolicy;
            }

            // The name is compared against both names the naming helper returns, one for each
            // value of its flag; either one classifies the task.
            if (Matches(taskName, ScheduledTaskNaming.GetExchangeTaskName(login, false), ScheduledTaskNaming.GetExchangeTaskName(login, true)))
            {
                return MigrationScheduleKind.Exchange;
            }

            if (Matches(taskName, ScheduledTaskNaming.GetMsSqlTaskName(login, false), ScheduledTaskNaming.GetMsSqlTaskName(login, true)))
            {
                return MigrationScheduleKind.MsSql;
            }

            if (Matches(taskName, ScheduledTaskNaming.GetBaremetalTaskName(login, false), ScheduledTaskNaming.GetBaremetalTaskName(login, true)))
            {
                return MigrationScheduleKind.BareMetal;
            }

            // <application caption> - <login>: the online backup task.
            if (taskName.Equals(VALSAFEN.Client.Core.Settings.ApplicationSettings.ApplicationCaptionEmbedded + FieldSeparator + login, StringComparison.OrdinalIgnoreCase))
            {
                return MigrationScheduleKind.OnlineBackup;
            }

            // The login appears as a field of the name, but no known pattern matched, so the task
            // is kept with kind Unknown instead of being dropped.
            return MigrationScheduleKind.Unknown;
        }

        /// <summary>
        /// The login is a DELIMITED field of the task name: a substring match would adopt a
        /// "user2"'s tasks for "user".
        /// </summary>
        private static bool IsForAccount(string taskName, string login)
        {
            // Worked example: "Backup - User - ForceFullBackup" splits into "Backup", "User" and
            // "ForceFullBackup", so it matches the login "user" because the comparison ignores
            // case. StringSplitOptions.None keeps empty fields, and an empty field cannot match
            // because login is non-empty.
            return taskName.Split(new[] { FieldSeparator }, StringSplitOptions.None).Any(field => field.Equals(login, StringComparison.OrdinalIgnoreCase));
        }

        private static bool Matches(string taskName, params string[] names)
        {
            return names.Any(name => taskName.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsForcedFull(string taskName)
        {
            // The suffix is checked on its own, whatever kind the task has, and the check ignores
            // case.
            return taskName.EndsWith("ForceFullBackup", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when the task runs under an account other than the local system one.
        /// </summary>
        private static bool RunsAsUser(string userId)
        {
            // A blank or whitespace user id counts as not running as the user. Trimming and the
            // case-insensitive compare make " system " match "SYSTEM", so that task is reported as
            // not running as the user.
            return !string.IsNullOrWhiteSpace(userId) && !ServiceIdentities.Contains(userId.Trim(), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// One trigger, normalized: the frequency plus start/end time and interval.
        /// </summary>
        private static MigrationScheduleTrigger FromTrigger(TaskTriggerSingle trigger, DateTime taskEndTime)
        {
            switch (trigger)
            {
                case null:
                    // A null trigger yields null, which For then filters out of the trigger list.
                    return null;
                case TaskTriggerLogon _:
                    // A logon trigger has no time values, so only its frequency is set.
                    return new MigrationScheduleTrigger { Frequency = "AtLogon" };
                case TaskTimeHourly hourly:
                    return new MigrationScheduleTrigger { Frequency = hourly.TaskFrequency.ToString(), StartTime = hourly.StartTime, EndTime = WindowClose(hourly.EndTime), HourInterval = hourly.HourInterval, RandomDelay = Delay(hourly.RandomDelay) };
                case TaskTimeDaily daily:
                    return new MigrationScheduleTrigger { Frequency = daily.TaskFrequency.ToString(), StartTime = daily.StartTime, EndTime = WindowClose(daily.EndTime), DaysInterval = (int)daily.DaysInterval, RandomDelay = Delay(daily.RandomDelay) };
                case TaskTimeWeekly weekly:
                    return new MigrationScheduleTrigger { Frequency = weekly.TaskFrequency.ToString(), StartTime = weekly.StartTime, EndTime = WindowClose(weekly.EndTime), WeeksInterval = (int)weekly.WeeksInterval, DaysOfWeek = weekly.WeekDays.ToString(), RandomDelay = Delay(weekly.RandomDelay) };
                case TaskTimeMonthly monthly:
                    return new MigrationScheduleTrigger { Frequency = monthly.TaskFrequency.ToString(), StartTime = monthly.StartTime, EndTime = WindowClose(monthly.EndTime), DayOfMonth = monthly.DayOfMonth, Months = monthly.Months.ToString(), RandomDelay = Delay(monthly.RandomDelay) };
                case TaskTimeMonthlyDow monthlyDow:
                    // a day-of-week trigger carries no end time of its own: the task's end time is its window
                    return new MigrationScheduleTrigger { Frequency = monthlyDow.TaskFrequency.ToString(), StartTime = monthlyDow.StartTime, EndTime = WindowClose(taskEndTime), DaysOfWeek = monthlyDow.DayOfWeek.ToString(), Months = monthlyDow.Months.ToString(), RandomDelay = Delay(monthlyDow.RandomDelay) };
                case TaskTimeOnce once:
                    // A one-time trigger uses its run date and time as StartTime and sets no end
                    // time or interval.
                    return new MigrationScheduleTrigger { Frequency = once.TaskFrequency.ToString(), StartTime = once.RunDateTime, RandomDelay = Delay(once.RandomDelay) };
            }

            // A trigger of a type not handled above is still recorded, with its runtime type name
            // as the frequency, so it is not lost from the list.
            return new MigrationScheduleTrigger { Frequency = trigger.GetType().Name };
        }

        // an unset end time (MinValue) means no window
        private static TimeSpan? WindowClose(DateTime value)
        {
            // Only the time of day is kept. An end time of 18:30 on any day gives 18:30:00, and
            // the date part is dropped.
            return value != DateTime.MinValue ? (TimeSpan?)value.TimeOfDay : null;
        }

        private static TimeSpan? Delay(TimeSpan value)
        {
            // A zero delay becomes null, so only a trigger that really has a random delay carries
            // one.
            return value != TimeSpan.Zero ? value : (TimeSpan?)null;
        }
    }
}
