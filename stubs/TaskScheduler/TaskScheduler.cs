// Stands for the Windows Task Scheduler as wrapped by the TaskScheduler package
// (Microsoft.Win32.TaskScheduler), a host service that does not run here. Only the members the
// client calls: a task service whose root folder keeps each registered task as one JSON file in
// TaskService.TasksFolder, so that tasks can be registered, listed, changed and removed. Nothing
// is ever started by it: running tasks is the host's business.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskLogonType { None, Password, S4U, InteractiveToken, Group, ServiceAccount, InteractiveTokenOrPassword }

    public enum TaskRunLevel { LUA, Highest }

    [Flags]
    public enum TaskCreation { Create = 2, Update = 4, Disable = 8, DontAddPrincipalAce = 16, IgnoreRegistrationTriggers = 32, CreateOrUpdate = 6 }

    public enum TaskTriggerType { Event, Time, Daily, Weekly, Monthly, MonthlyDOW, Idle, Registration, Boot, Logon, SessionStateChange = 11, Custom = 12 }

    public enum TaskInstancesPolicy { Parallel, Queue, IgnoreNew, StopExisting }

    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 1, Monday = 2, Tuesday = 4, Wednesday = 8, Thursday = 16, Friday = 32, Saturday = 64, AllDays = 127
    }

    [Flags]
    public enum MonthsOfTheYear : short
    {
        January = 1, February = 2, March = 4, April = 8, May = 16, June = 32, July = 64, August = 128,
        September = 256, October = 512, November = 1024, December = 2048, AllMonths = 4095
    }

    [Flags]
    public enum WhichWeek : short { FirstWeek = 1, SecondWeek = 2, ThirdWeek = 4, FourthWeek = 8, LastWeek = 16, AllWeeks = 31 }

    /// <summary>
    /// The task service: one root folder, kept on disk.
    /// </summary>
    public sealed class TaskService : IDisposable
    {
        /// <summary>
        /// Where registered tasks are kept (one JSON file a task).
        /// </summary>
        public static string TasksFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaskSchedulerStandIn");

        public TaskService()
        {
            RootFolder = new TaskFolder(this);
        }

        public TaskFolder RootFolder { get; }

        /// <summary>
        /// The Task Scheduler 2.0 interface (Vista and later), whose tasks may run with highest privileges.
        /// </summary>
        public Version HighestSupportedVersion { get; } = new Version(1, 2);

        public TaskDefinition NewTask()
        {
            return new TaskDefinition();
        }

        /// <summary>
        /// The registered task of that name, or null.
        /// </summary>
        public Task GetTask(string taskPath)
        {
            return RootFolder.Load(taskPath.TrimStart('\\'));
        }

        public void Dispose()
        {
        }
    }

    public sealed class TaskFolder
    {
        internal static readonly JsonSerializerSettings Json = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, Formatting = Formatting.Indented };
        private readonly TaskService service;

        internal TaskFolder(TaskService service)
        {
            this.service = service;
        }

        public IEnumerable<Task> Tasks => AllTasks.ToList();

        public IEnumerable<Task> AllTasks
        {
            get
            {
                if (!Directory.Exists(TaskService.TasksFolder))
                    return Enumerable.Empty<Task>();
                return Directory.GetFiles(TaskService.TasksFolder, "*.json")
                    .Select(f => Load(Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(f))))
                    .Where(t => t != null)
                    .ToList();
            }
        }

        public Task RegisterTaskDefinition(string path, TaskDefinition definition, TaskCreation createType, string userId, string password = null,
            TaskLogonType logonType = TaskLogonType.S4U)
        {
            var exists = File.Exists(FileOf(path));
            if (exists && (createType & TaskCreation.Update) == 0)
                throw new IOException($"The task '{path}' exists already.");
            if (!exists && (createType & TaskCreation.Create) == 0)
                throw new FileNotFoundException($"The task '{path}' does not exist.");

            definition.Principal.UserId = userId;
            definition.Principal.LogonType = logonType;
            Directory.CreateDirectory(TaskService.TasksFolder);
            File.WriteAllText(FileOf(path), JsonConvert.SerializeObject(definition, Json));
            return Load(path);
        }

        public void DeleteTask(string name, bool exceptionOnNotExists = true)
        {
            var file = FileOf(name);
            if (File.Exists(file))
                File.Delete(file);
            else if (exceptionOnNotExists)
                throw new FileNotFoundException($"The task '{name}' does not exist.");
        }

        internal Task Load(string name)
        {
            var file = FileOf(name);
            if (!File.Exists(file))
                return null;
            var definition = JsonConvert.DeserializeObject<TaskDefinition>(File.ReadAllText(file), Json);
            return new Task(service, name, definition);
        }

        private static string FileOf(string name)
        {
            return Path.Combine(TaskService.TasksFolder, Uri.EscapeDataString(name.TrimStart('\\')) + ".json");
        }
    }

    /// <summary>
    /// A registered task; changes to its definition are kept by RegisterChanges.
    /// </summary>
    public sealed class Task : IDisposable
    {
        internal Task(TaskService service, string name, TaskDefinition definition)
        {
            TaskService = service;
            Name = name;
            Definition = definition;
        }

        public TaskService TaskService { get; }
        public string Name { get; }
        public string Path => "\\" + Name;
        public TaskDefinition Definition { get; }

        public bool Enabled
        {
            get => Definition.Settings.Enabled;
            set
            {
                Definition.Settings.Enabled = value;
                RegisterChanges();
            }
        }

        /// <summary>
        /// The result code of the last run: 0, as nothing is run here.
        /// </summary>
        public int LastTaskResult => 0;

        /// <summary>
        /// When the enabled triggers fire next (from now, within their boundaries), or DateTime.MinValue when none will.
        /// </summary>
        public DateTime NextRunTime
        {
            get
            {
                if (!Enabled)
                    return DateTime.MinValue;
                var now = DateTime.Now;
                var next = Definition.Triggers.Where(t => t.Enabled).Select(t => t.NextRun(now)).Where(t => t != DateTime.MinValue).ToList();
                return next.Count == 0 ? DateTime.MinValue : next.Min();
            }
        }

        /// <summary>
        /// Asks the host to start the task now; running tasks is the host's business, so nothing starts here.
        /// </summary>
        public void Run(params string[] parameters)
        {
        }

        public void Stop()
        {
        }

        public void RegisterChanges()
        {
            TaskService.RootFolder.RegisterTaskDefinition(Name, Definition, TaskCreation.Update, Definition.Principal.UserId, null, Definition.Principal.LogonType);
        }

        public void Dispose()
        {
        }
    }

    public sealed class TaskDefinition
    {
        public ActionCollection Actions { get; set; } = new ActionCollection();
        public TriggerCollection Triggers { get; set; } = new TriggerCollection();
        public TaskPrincipal Principal { get; set; } = new TaskPrincipal();
        public TaskSettings Settings { get; set; } = new TaskSettings();
        public TaskRegistrationInfo RegistrationInfo { get; set; } = new TaskRegistrationInfo();
        public string Data { get; set; }
    }

    public sealed class TaskPrincipal
    {
        public string UserId { get; set; }
        public string DisplayName { get; set; }
        public TaskLogonType LogonType { get; set; } = TaskLogonType.InteractiveToken;
        public TaskRunLevel RunLevel { get; set; }
    }

    public sealed class TaskSettings
    {
        public bool Enabled { get; set; } = true;
        public bool Hidden { get; set; }
        public bool WakeToRun { get; set; }
        public bool DisallowStartIfOnBatteries { get; set; } = true;
        public bool StopIfGoingOnBatteries { get; set; } = true;
        public bool StartWhenAvailable { get; set; }
        public TaskInstancesPolicy MultipleInstances { get; set; } = TaskInstancesPolicy.IgnoreNew;
        public TimeSpan ExecutionTimeLimit { get; set; } = TimeSpan.FromDays(3);
    }

    public sealed class TaskRegistrationInfo
    {
        public string Author { get; set; }
        public string Description { get; set; }
    }

    public sealed class ActionCollection : List<Action>
    {
    }

    public sealed class TriggerCollection : List<Trigger>
    {
    }

    public abstract class Action
    {
    }

    public sealed class ExecAction : Action
    {
        public ExecAction()
        {
        }

        public ExecAction(string path, string arguments = null, string workingDirectory = null)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
    }

    public sealed class RepetitionPattern
    {
        public TimeSpan Interval { get; set; }
        public TimeSpan Duration { get; set; }
    }

    public abstract class Trigger
    {
        protected Trigger(TaskTriggerType type)
        {
            TriggerType = type;
        }

        public TaskTriggerType TriggerType { get; }
        public bool Enabled { get; set; } = true;
        public DateTime StartBoundary { get; set; } = DateTime.Now;
        public DateTime EndBoundary { get; set; } = DateTime.MaxValue;
        public RepetitionPattern Repetition { get; set; } = new RepetitionPattern();

        /// <summary>
        /// Whether the trigger fires on that day (day-based triggers).
        /// </summary>
        internal virtual bool FiresOn(DateTime day) => false;

        /// <summary>
        /// The first time at or after 'from' at which the trigger fires, or DateTime.MinValue: each day
        /// it fires on, at the start boundary's time of day and then every repetition interval.
        /// </summary>
        internal virtual DateTime NextRun(DateTime from)
        {
            var first = StartBoundary.Date > from.Date ? StartBoundary.Date : from.Date;
            for (var day = first; day <= first.AddYears(2) && day <= EndBoundary; day = day.AddDays(1))
            {
                if (!FiresOn(day))
                    continue;
                var run = day + StartBoundary.TimeOfDay;
                var until = Repetition.Interval > TimeSpan.Zero
                    ? run + (Repetition.Duration > TimeSpan.Zero ? Repetition.Duration : TimeSpan.FromDays(1)) : run;
                for (; run <= until; run += Repetition.Interval > TimeSpan.Zero ? Repetition.Interval : TimeSpan.FromDays(1))
                {
                    if (run > EndBoundary)
                        return DateTime.MinValue;
                    if (run >= from && run >= StartBoundary && (Repetition.Interval == TimeSpan.Zero || run < until))
                        return run;
                }
            }
            return DateTime.MinValue;
        }

        internal static bool HasDay(DaysOfTheWeek days, DateTime day) => ((int)days & (1 << (int)day.DayOfWeek)) != 0;

        internal static bool HasMonth(MonthsOfTheYear months, DateTime day) => ((int)months & (1 << (day.Month - 1))) != 0;
    }

    public sealed class DailyTrigger : Trigger
    {
        public DailyTrigger(short daysInterval = 1) : base(TaskTriggerType.Daily)
        {
            DaysInterval = daysInterval;
        }

        public short DaysInterval { get; set; }
        public TimeSpan RandomDelay { get; set; }

        internal override bool FiresOn(DateTime day) => (day - StartBoundary.Date).Days % Math.Max((short)1, DaysInterval) == 0;
    }

    public sealed class WeeklyTrigger : Trigger
    {
        public WeeklyTrigger(DaysOfTheWeek daysOfWeek = DaysOfTheWeek.Sunday, short weeksInterval = 1) : base(TaskTriggerType.Weekly)
        {
            DaysOfWeek = daysOfWeek;
            WeeksInterval = weeksInterval;
        }

        public DaysOfTheWeek DaysOfWeek { get; set; }
        public short WeeksInterval { get; set; }
        public TimeSpan RandomDelay { get; set; }

        internal override bool FiresOn(DateTime day) =>
            HasDay(DaysOfWeek, day) && (day - StartBoundary.Date.AddDays(-(int)StartBoundary.DayOfWeek)).Days / 7 % Math.Max((short)1, WeeksInterval) == 0;
    }

    public sealed class MonthlyTrigger : Trigger
    {
        public MonthlyTrigger(int dayOfMonth = 1, MonthsOfTheYear monthsOfYear = MonthsOfTheYear.AllMonths) : base(TaskTriggerType.Monthly)
        {
            DaysOfMonth = new[] { dayOfMonth };
            MonthsOfYear = monthsOfYear;
        }

        public int[] DaysOfMonth { get; set; }
        public MonthsOfTheYear MonthsOfYear { get; set; }
        public bool RunOnLastDayOfMonth { get; set; }
        public TimeSpan RandomDelay { get; set; }

        internal override bool FiresOn(DateTime day) =>
            HasMonth(MonthsOfYear, day) && ((DaysOfMonth ?? new int[0]).Contains(day.Day) || (RunOnLastDayOfMonth && day.AddDays(1).Month != day.Month));
    }

    public sealed class MonthlyDOWTrigger : Trigger
    {
        public MonthlyDOWTrigger(DaysOfTheWeek daysOfWeek = DaysOfTheWeek.Sunday, MonthsOfTheYear monthsOfYear = MonthsOfTheYear.AllMonths,
            WhichWeek weeksOfMonth = WhichWeek.FirstWeek) : base(TaskTriggerType.MonthlyDOW)
        {
            DaysOfWeek = daysOfWeek;
            MonthsOfYear = monthsOfYear;
            WeeksOfMonth = weeksOfMonth;
        }

        public DaysOfTheWeek DaysOfWeek { get; set; }
        public MonthsOfTheYear MonthsOfYear { get; set; }
        public WhichWeek WeeksOfMonth { get; set; }
        public TimeSpan RandomDelay { get; set; }

        internal override bool FiresOn(DateTime day) =>
            HasMonth(MonthsOfYear, day) && HasDay(DaysOfWeek, day) &&
            (((int)WeeksOfMonth & (1 << Math.Min((day.Day - 1) / 7, 3))) != 0 || ((WeeksOfMonth & WhichWeek.LastWeek) != 0 && day.AddDays(7).Month != day.Month));
    }

    public sealed class TimeTrigger : Trigger
    {
        public TimeTrigger() : base(TaskTriggerType.Time)
        {
        }

        public TimeTrigger(DateTime startBoundary) : base(TaskTriggerType.Time)
        {
            StartBoundary = startBoundary;
        }

        public TimeSpan RandomDelay { get; set; }

        internal override bool FiresOn(DateTime day) => day == StartBoundary.Date;
    }

    /// <summary>
    /// Fires when the event log records an event that the subscription (an XPath query) selects.
    /// </summary>
    public sealed class EventTrigger : Trigger
    {
        public EventTrigger() : base(TaskTriggerType.Event)
        {
        }

        public string Subscription { get; set; }
    }

    public sealed class LogonTrigger : Trigger
    {
        public LogonTrigger() : base(TaskTriggerType.Logon)
        {
        }

        public string UserId { get; set; }
        public TimeSpan Delay { get; set; }
    }
}
