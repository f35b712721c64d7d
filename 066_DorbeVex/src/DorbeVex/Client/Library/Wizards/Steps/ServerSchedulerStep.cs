/*
 * Abstract wizard step that sets up full and incremental server backup schedules and can also
 * start a backup right away. Init seeds the day intervals from saved database settings, and it
 * takes the on/off flags and the start time from the existing tasks that the subclass returns from
 * LoadTasks. Submit saves the email report and compares the wanted schedule with the stored tasks
 * through CheckScheduleChanges. It then asks the subclass to save or remove tasks, saves the
 * servers and, if chosen, starts the backup. Subclasses supply task storage and the backup start
 * through the four abstract methods.
 */
using System;
using System.Linq;
using Operations;
using Operations.Logger;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    #region Server Scheduler Step

    public abstract class ServerSchedulerStep : WizardStep<IServerBackupWizardContext>
    {
        #region Constructors

        protected ServerSchedulerStep()
        {
        }

        #endregion

        #region Fields

        /// <summary>
        /// Backs the WindowsCredentials property; IsValid requires it only when RunWhenNotLoggedOn
        /// is set.
        /// </summary>
        protected WindowsCredentials credentials;

        #endregion

        #region Properties

        /// <summary>
        /// Replaced with a new GUID at the start of every Submit, before any schedule or backup
        /// work.
        /// </summary>
        protected Guid? BackupSessionId { get; set; }

        public override bool IsValid
        {
            get
            {
                var credOk = true;
                if (RunWhenNotLoggedOn)
                {
                    credOk = credentials != null;
                }

                // The report check applies only when the build enables backup reports; in that
                // case a non-null, valid email report presenter is required.
                var reportOk = !BuildSettings.BackupReportsEnabled || (EmailReport != null && EmailReport.IsValid);

                // Example: ScheduledBackup on with both schedule kinds off gives false; BackUpNow
                // alone, with no schedule, gives true as long as the credential and report checks
                // pass.
                return credOk && (BackUpNow || ScheduledBackup) && reportOk && (!ScheduledBackup || EnableFullSchedule || EnableIncrementalSchedule);
            }
        }

        bool scheduledBackup;

        public bool ScheduledBackup
        {
            get { return scheduledBackup; }
            set { scheduledBackup = value; }
        }

        /// <summary>
        /// Set in Init when the incremental task's first exe action lacks the "////blockself"
        /// argument; while set, CheckScheduleChanges always reports a change.
        /// </summary>
        bool isOldScheduleTaskFound;

        protected bool OldScheduleTaskFound
        {
            get { return isOldScheduleTaskFound; }
            set { isOldScheduleTaskFound = value; }
        }

        IEmailReportPresenter emailReport;

        public IEmailReportPresenter EmailReport
        {
            get { return emailReport; }
            set { emailReport = value; }
        }

        public Account Account
        {
            get { return StepContext.Account; }
        }

        public long BackupsetSize
        {
            get { return StepContext.BackupsetSize; }
            set { StepContext.BackupsetSize = value; }
        }

        DateTime startTime;

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        /// <summary>
        /// The defaults of 2 days here and 30 days for full backups hold only until Init finds
        /// saved database settings.
        /// </summary>
        short incrementalBackupDaysInterval = 2;

        public short IncrementalBackupDaysInterval
        {
            get { return incrementalBackupDaysInterval; }
            set { incrementalBackupDaysInterval = value; }
        }

        short fullBackupDaysInterval = 30;

        public short FullBackupDaysInterval
        {
            get { return fullBackupDaysInterval; }
            set { fullBackupDaysInterval = value; }
        }

        bool backUpNow;

        public bool BackUpNow
        {
            get { return backUpNow; }
            set { backUpNow = value; }
        }

        public WindowsCredentials WindowsCredentials
        {
            get { return credentials; }
            set { credentials = value; }
        }

        bool runWhenNotLoggedOn;

        public bool RunWhenNotLoggedOn
        {
            get { return runWhenNotLoggedOn; }
            set { runWhenNotLoggedOn = value; }
        }

        bool enableFullSchedule;

        public bool EnableFullSchedule
        {
            get { return enableFullSchedule; }
            set { enableFullSchedule = value; }
        }

        bool enableIncrementalSchedule;

        public bool EnableIncrementalSchedule
        {
            get { return enableIncrementalSchedule; }
            set { enableIncrementalSchedule = value; }
        }

        #endregion

        #region Methods

        public override void Init()
        {
            // The default start time is 18:00 today, set before base.Init; trigger times read from
            // existing tasks replace it later.
            var now = DateTime.Now;
            StartTime = new DateTime(now.Year, now.Month, now.Day, 18, 0, 0);

            base.Init();

            // The intervals come from the first saved entry only.
            var savedServers = StepContext.ServerManager.LoadDatabasesForBackup();
            if (savedServers.Count > 0)
            {
                FullBackupDaysInterval = savedServers[0].FullBackupEvery;
                IncrementalBackupDaysInterval = savedServers[0].IncBackupEvery;
            }

            var scheduleTasks = LoadTasks();

            var inc = scheduleTasks.Incremental;

            if (inc != null)
            {
                EnableIncrementalSchedule = true;
                ScheduledBackup = true;

                var s = inc.Actions?.OfType<ScheduleTaskExeAction>().FirstOrDefault();
                // The argument match ignores case; with no exe action, the flag stays false.
                OldScheduleTaskFound = s != null && !s.Arguments.Contains("////blockself", StringComparison.OrdinalIgnoreCase);

                var t = inc.Triggers?.OfType<TaskTimeDaily>().FirstOrDefault();
                if (t != null)
                {
                    // Only the trigger's time of day is kept, moved onto today's date.
                    StartTime = DateTime.Today.Add(t.StartTime.TimeOfDay).ToUnspecified();
                }
            }

            var full = scheduleTasks.Full;

            // The full schedule is switched on when a full task exists, when no incremental task
            // exists, when an old task was found, or on a first run. Example: with no tasks at
            // all, both schedules become enabled; with only a current incremental task on a later
            // run, the full schedule stays off.
            if (full != null || inc == null || OldScheduleTaskFound || StepContext.FirstRun)
            {
                ScheduledBackup = true;
                EnableFullSchedule = true;
                if (full == null && inc == null)
                {
                    EnableIncrementalSchedule = true;
                }
            }

            // The full task's trigger is read after the incremental one, so its time wins when
            // both tasks exist.
            if (full != null)
            {
                var t = full.Triggers?.OfType<TaskTimeDaily>().FirstOrDefault();
                if (t != null)
                {
                    StartTime = DateTime.Today.Add(t.StartTime.TimeOfDay).ToUnspecified();
                }
            }

            ScheduledBackup = ScheduledBackup || StepContext.FirstRun;

            // Backing up now is preselected only when nothing is scheduled.
            BackUpNow = !ScheduledBackup;
        }

        public override void Submit()
        {
            BackupSessionId = Guid.NewGuid();

            if (EmailReport != null && BuildSettings.BackupReportsEnabled)
            {
                EmailReport.Save();
            }

            if (ScheduledBackup)
            {
                CheckScheduleChanges();

                // The chosen intervals are copied onto every context database before SaveForBackup
                // stores the servers.
                foreach (var db in StepContext.Databases)
                {
                    db.FullBackupEvery = FullBackupDaysInterval;
                    db.IncBackupEvery = IncrementalBackupDaysInterval;
                }

                // Tasks are rewritten only when the stored schedule differs. A false result from
                // SaveTask becomes a SchedulerException, which ends Submit before the servers are
                // saved or any backup starts.
                if (CheckScheduleChanges())
                {
                    if (!SaveTask())
                    {
                        throw new SchedulerException(VALSAFEN.Client.Core.Properties.Resources.MB_UnableCreateSchedule);
                    }
                }
            }
            else
            {
                // Runs whenever scheduled backup is off, whether or not tasks exist.
                UnSchedule();
            }

            StepContext.ServerManager.SaveForBackup(StepContext.Servers);

            if (BackUpNow)
            {
                StartBackup();
            }
        }

        protected abstract void UnSchedule();

        protected abstract bool SaveTask();

        protected abstract void StartBackup();

        protected abstract ScheduleFullAndIncrementalTasks LoadTasks();

        /// <summary>
        /// Returns true at the first difference found between the settings and the stored tasks,
        /// logging which check hit; false means the tasks already match. Example: an incremental
        /// task whose daily trigger has DaysInterval 2, while IncrementalBackupDaysInterval is 3,
        /// has no matching trigger and returns true.
        /// </summary>
        private bool CheckScheduleChanges()
        {
            // The using declaration disposes the logging operation when the method returns by any
            // path.
            using var op = this.Operation(0, "CheckScheduleChanges", ReportLogModes.Console | ReportLogModes.Log, LogLevel.Info);

            if (OldScheduleTaskFound)
            {
                op.Debug("OldScheduleTaskFound");
                return true;
            }

            var scheduleTasks = LoadTasks();

            var inc = scheduleTasks.Incremental;

            if (EnableIncrementalSchedule && inc == null)
            {
                op.Debug("EnableIncrementalSchedule && inc == null");
                return true;
            }

            if (!EnableIncrementalSchedule && inc != null)
            {
                op.Debug("!EnableIncrementalSchedule && inc != null");
                return true;
            }

            if (inc != null)
            {
                // Only daily triggers with the same day interval count, and the time check
                // compares the time of day alone, not the date.
                var t = inc.Triggers
                    ?.OfType<TaskTimeDaily>()
                    .FirstOrDefault(c => c.DaysInterval == IncrementalBackupDaysInterval);

                if (t == null || t.StartTime.TimeOfDay != StartTime.TimeOfDay)
                {
                    op.Debug("t == null || t.StartTime.TimeOfDay != StartTime.TimeOfDay");
                    return true;
                }
            }

            var full = scheduleTasks.Full;

            if (EnableFullSchedule && full == null)
            {
                op.Debug("EnableFullSchedule && full == null");
                return true;
            }

            if (!EnableFullSchedule && full != null)
            {
                op.Debug("!EnableFullSchedule && full != null");
                return true;
            }

            if (full != null)
            {
                var t = full.Triggers
                    ?.OfType<TaskTimeDaily>()
                    .FirstOrDefault(c => c.DaysInterval == FullBackupDaysInterval);

                if (t == null || t.StartTime.TimeOfDay != StartTime.TimeOfDay)
                {
                    op.Debug("t == null || t.StartTime.TimeOfDay != StartTime.TimeOfDay");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Every subclass gets the same view and presenter pair.
        /// </summary>
        public override IWizardStepPresenter GetPresenter()
        {
            var view = new ServerSchedulerStepView();
            var presenter = new ServerSchedulerStepPresenter(this);
            view.Presenter = presenter;
            return presenter;
        }

        #endregion
    }

    #endregion
}
