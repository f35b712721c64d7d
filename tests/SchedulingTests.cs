using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.UI.UserControls;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Shedule;
using VALSAFEN.Integration.Scheduler2;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using VALSAFEN.SDK.Contracts.Scheduling;
using VALSAFEN.SDK.DataAccess.Schedule;
using Xunit;

namespace VALSAFEN.Tests
{
    // The schedule editor, 045's Task Scheduler engine and 036's schedule model.
    public class SchedulingTests : IDisposable
    {
        private readonly string tasksFolder = Path.Combine(Path.GetTempPath(), "SchedulingTests-" + Guid.NewGuid().ToString("N"));
        private readonly string savedTasksFolder = TaskService.TasksFolder;

        public SchedulingTests()
        {
            TaskService.TasksFolder = tasksFolder;
        }

        public void Dispose()
        {
            TaskService.TasksFolder = savedTasksFolder;
            if (Directory.Exists(tasksFolder))
                Directory.Delete(tasksFolder, true);
        }

        // Job: the weekly schedule set in the editor is registered as the online backup task, listed with
        // its next run, and removed.
        [Fact]
        public void ScheduleFromEditorIsRegisteredListedAndRemoved()
        {
            var start = DateTime.Today.AddHours(21).AddMinutes(30);
            TaskTimeBase chosen;
            using (var editor = new ValsafenSheduleEdit())
            {
                editor.Task = new TaskTimeWeekly(start, DayOfWeek.Wednesday);
                chosen = editor.Task;
            }

            var engine = BackupSchedulerEngineImpl.Create("/opt/app/sosuploadagent.exe");
            string principal;
            using (var identity = WindowsIdentity.GetCurrent())
                principal = identity.Name;

            Assert.True(engine.ScheduleOnlineBackup("ann@example.com", chosen, ScheduledTaskIdentity.FromPrincipalName(principal)));

            var listed = engine.LoadAllScheduleTasks().Single();
            var task = engine.LoadOnlineBackupTask("ann@example.com");
            Assert.Equal(listed.Name, task.Name);
            var weekly = Assert.IsType<TaskTimeWeekly>(task.Triggers.Single());
            Assert.Equal(DaysOfTheWeek.Wednesday, weekly.WeekDays);
            Assert.Equal(DayOfWeek.Wednesday, task.NextRunTime.DayOfWeek);
            Assert.Equal(new TimeSpan(21, 30, 0), task.NextRunTime.TimeOfDay);
            Assert.Contains("backupnow ann@example.com scheduledbackup", task.Actions.OfType<ScheduleTaskExeAction>().Single().Arguments);

            engine.UnscheduleOnlineBackup("ann@example.com");
            Assert.Null(engine.LoadOnlineBackupTask("ann@example.com"));
            Assert.Empty(engine.LoadAllScheduleTasks());
        }

        // The live-protect task of a config that hides tasks (Config.HideTask) is hidden, and still
        // enabled, so that it starts at logon and every hour.
        [Fact]
        public void HiddenLiveProtectTaskStaysEnabled()
        {
            var engine = BackupSchedulerEngineImpl.Create("/opt/app/sosuploadagent.exe");
            engine.RunLiveProtect("ann@example.com", ScheduledTaskIdentity.Current().PrincipalName, true);

            using (var service = new TaskService())
            {
                var task = service.RootFolder.AllTasks.Single(t => t.Name == "Online Backup Live Protect");
                Assert.True(task.Definition.Settings.Hidden);
                Assert.True(task.Enabled);
            }
        }

        // Triggers read back from the Task Scheduler: a repeated daily trigger is hourly (whole hours),
        // a monthly one keeps its first day, a day-of-week one keeps its months, a one-off is refused.
        [Fact]
        public void TriggersReadBackAsFrequencies()
        {
            var start = new DateTime(2026, 3, 2, 8, 0, 0);

            var hourly = new TaskTimeHourly(start, 3).GetTrigger();
            Assert.Equal(TaskTriggerType.Daily, hourly.TriggerType);
            Assert.Equal(3, ((TaskTimeHourly)TaskTimeBase.CreateTaskTime(hourly)).HourInterval);
            hourly.Repetition.Interval = TimeSpan.FromMinutes(90);
            Assert.Equal(1, ((TaskTimeHourly)TaskTimeBase.CreateTaskTime(hourly)).HourInterval);

            var daily = TaskTimeBase.CreateTaskTime(new DailyTrigger(2) { StartBoundary = start }, " backupnow a endtime=18:30:00");
            Assert.Equal(Frequency.Daily, daily.TaskFrequency);
            Assert.Equal(2, ((TaskTimeDaily)daily).DaysInterval);
            Assert.Equal(new TimeSpan(18, 30, 0), daily.GetTaskEndTime().TimeOfDay);

            var monthly = (TaskTimeMonthly)TaskTimeBase.CreateTaskTime(new MonthlyTrigger { DaysOfMonth = new[] { 15, 20 }, MonthsOfYear = MonthsOfTheYear.March, StartBoundary = start });
            Assert.Equal(15, monthly.DayOfMonth);
            Assert.Equal(MonthsOfTheYear.March, monthly.Months);

            var dow = (TaskTimeMonthlyDow)TaskTimeBase.CreateTaskTime(new MonthlyDOWTrigger(DaysOfTheWeek.Friday, MonthsOfTheYear.June) { StartBoundary = start });
            Assert.Equal(MonthsOfTheYear.June, dow.Months);

            Assert.Throws<NotSupportedException>(() => TaskTimeBase.CreateTaskTime(new TimeTrigger(start)));
        }

        // The stored record keeps type, period, weekday and months; unset times become MinValue and a
        // record without months runs every month.
        [Fact]
        public void StoredScheduleRecordsMapBothWays()
        {
            var start = new DateTime(2026, 3, 2, 8, 0, 0);

            var hourly = new TaskTimeHourly(start, 4).ToBackupSchedule();
            Assert.Equal((int)ScheduledTypeEnum.Hourly, hourly.ScheduleTypeId);
            Assert.Equal(4, hourly.HourlyPeriod);
            Assert.False(hourly.EndTimeEnabled);
            Assert.Equal(DateTime.MinValue, hourly.EndTime);

            Assert.Equal(DateTime.MinValue, new TaskTimeOnce(start).ToBackupSchedule().StartTime);

            var weekly = (TaskTimeWeekly)TaskTimeBase.CreateTaskTime(new TaskTimeWeekly(start, DayOfWeek.Friday, start.AddHours(2)).ToBackupSchedule());
            Assert.Equal(DaysOfTheWeek.Friday, weekly.WeekDays);
            Assert.Equal(start.AddHours(2), weekly.EndTime);

            var monthly = (TaskTimeMonthly)TaskTimeBase.CreateTaskTime(new BackupSchedule
            {
                ScheduleTypeId = (int)ScheduledTypeEnum.Monthly, MonthlyDayNumber = 10, StartTime = start, MonthsFlagsInt = null
            });
            Assert.Equal(MonthsOfTheYear.AllMonths, monthly.Months);
            Assert.Equal(10, monthly.DayOfMonth);

            Assert.Throws<NotSupportedException>(() => TaskTimeBase.CreateTaskTime(new BackupSchedule { ScheduleTypeId = 99 }));
        }

        // Service contracts carry combined weekdays and months both ways; an unknown schedule kind is a fault.
        [Fact]
        public void ContractsCarrySchedulesAndRefuseUnknownKinds()
        {
            var start = new DateTime(2026, 3, 2, 8, 0, 0);
            var weekly = new TaskTimeWeekly(start, DaysOfTheWeek.Monday | DaysOfTheWeek.Thursday, 2);

            var back = (TaskTimeWeekly)(TaskTimeBase)(TaskTimeBaseContract)(TaskTimeBase)weekly;
            Assert.Equal(DaysOfTheWeek.Monday | DaysOfTheWeek.Thursday, back.WeekDays);
            Assert.Equal(2, back.WeeksInterval);

            TaskTimeBase sent = new TaskTimeMonthly(start, 5, MonthsOfTheYear.January | MonthsOfTheYear.July);
            var monthly = (TaskTimeMonthly)(TaskTimeBase)(TaskTimeBaseContract)sent;
            Assert.Equal(MonthsOfTheYear.January | MonthsOfTheYear.July, monthly.Months);

            Assert.Throws<FaultException<VALSAFEN.SDK.Contracts.Faults.InvalidContractData>>(() => (TaskTimeBase)(TaskTimeBaseContract)null);
        }

        // A daily window that ends at its start time of day is invalid, whatever the date; no end is valid.
        [Fact]
        public void DailyWindowEndingAtItsStartIsInvalid()
        {
            var start = new DateTime(2026, 3, 2, 2, 30, 0);
            Assert.False(new TaskTimeDaily(start, "HH:mm", start.AddDays(1)).IsValid);
            Assert.True(new TaskTimeDaily(start, "HH:mm", start.AddHours(3)).IsValid);
            Assert.True(new TaskTimeDaily(start, "HH:mm").IsValid);
        }
    }
}
