// Stands for DorbeVex.Integration.Scheduler, the old wrapper over the Windows Task Scheduler 1.0
// (a host service that does not run here; the wrapper itself is not in the first commit). Only the
// members 027's local-backup schedule code calls: a scheduler whose saved tasks are kept for the
// process, so that a task can be created, opened, changed, saved and deleted. Nothing is ever
// started by it: running tasks is the host's business. Frequency is 017's DorbeVex.Common.Scheduler.
using System;
using System.Collections.Generic;

namespace DorbeVex.Integration.Scheduler
{
    [Flags]
    public enum TaskFlags
    {
        Disabled = 0x4,
        RunOnlyIfLoggedOn = 0x2000
    }

    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 1, Monday = 2, Tuesday = 4, Wednesday = 8, Thursday = 16, Friday = 32, Saturday = 64
    }

    public enum TriggerType
    {
        ISTimeTypeOnce, ISTimeTypeDaily, ISTimeTypeWeekly, ISTimeTypeMonthly
    }

    public abstract class Trigger
    {
        protected Trigger(TriggerType type, short hour, short minutes)
        {
            Type = type;
            StartHour = hour;
            StartMinute = minutes;
            BeginDate = DateTime.Today;
        }

        public TriggerType Type { get; }
        public DateTime BeginDate { get; set; }
        public short StartHour { get; set; }
        public short StartMinute { get; set; }
    }

    public class RunOnceTrigger : Trigger
    {
        public RunOnceTrigger(DateTime runDateTime) : base(TriggerType.ISTimeTypeOnce, (short)runDateTime.Hour, (short)runDateTime.Minute)
        {
            BeginDate = runDateTime.Date;
        }
    }

    public class DailyTrigger : Trigger
    {
        public DailyTrigger(short hour, short minutes, short daysInterval) : base(TriggerType.ISTimeTypeDaily, hour, minutes)
        {
            DaysInterval = daysInterval;
        }

        public short DaysInterval { get; set; }
        public int DurationMinutes { get; set; }
        public int IntervalMinutes { get; set; }
    }

    public class WeeklyTrigger : Trigger
    {
        public WeeklyTrigger(short hour, short minutes, DaysOfTheWeek weekDays, short weeksInterval) : base(TriggerType.ISTimeTypeWeekly, hour, minutes)
        {
            WeekDays = weekDays;
            WeeksInterval = weeksInterval;
        }

        public DaysOfTheWeek WeekDays { get; set; }
        public short WeeksInterval { get; set; }
    }

    public class MonthlyTrigger : Trigger
    {
        public MonthlyTrigger(short hour, short minutes, int[] days) : base(TriggerType.ISTimeTypeMonthly, hour, minutes)
        {
            Days = days;
        }

        public int[] Days { get; set; }
    }

    public class Task
    {
        internal Task(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string ApplicationName { get; set; }
        public string Parameters { get; set; }
        public string WorkingDirectory { get; set; }
        public string Creator { get; set; }
        public bool Hidden { get; set; }
        public TaskFlags Flags { get; set; }
        public string AccountName { get; private set; }
        public int ExitCode { get; private set; }
        public List<Trigger> Triggers { get; } = new List<Trigger>();

        public void SetAccountInformation(string accountName, string password)
        {
            AccountName = accountName;
        }

        public void Save()
        {
            lock (Scheduler.Saved)
            {
                Scheduler.Saved[Name] = this;
            }
        }

        public void Run()
        {
        }
    }

    public class Scheduler : IDisposable
    {
        public const string LocalTasksCreator = "Local Backup Scheduler";

        internal static readonly Dictionary<string, Task> Saved = new Dictionary<string, Task>(StringComparer.OrdinalIgnoreCase);

        public Task OpenTask(string name)
        {
            lock (Saved)
            {
                return Saved.TryGetValue(name, out Task task) ? task : null;
            }
        }

        public Task CreateTask(string name)
        {
            return new Task(name);
        }

        public bool ExistsTask(string name)
        {
            return OpenTask(name) != null;
        }

        public void DeleteTask(string name)
        {
            lock (Saved)
            {
                Saved.Remove(name);
            }
        }

        public void Dispose()
        {
        }
    }
}
