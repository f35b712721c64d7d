using System.Windows.Forms;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Presenters.Core;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The scheduler step's page: run now, on a schedule and when nobody is logged on (which asks
    /// the view for Windows credentials), the e-mail report and local backup choices, and the
    /// retention of unchanged and deleted files. Each value is the step's own.
    /// </summary>
    public class SchedulerStepPresenter : WizardStepPresenter<SchedulerStep, ISchedulerStepView>, ISchedulerStepPresenter
    {
        public SchedulerStepPresenter(SchedulerStep step) : base(step)
        {
            step.EmailReport = new EmailReportPresenter(step.Account);
            step.LocalBackupConfig = new LocalBackupConfigurationPresenter(step.Account);
            step.EmailReport.PropertyChanged += (s, e) => OnPropertyChanged(nameof(IsValid));
            step.LocalBackupConfig.PropertyChanged += (s, e) => OnPropertyChanged(nameof(IsValid));
        }

        public bool RunBackupNow
        {
            get { return Step.RunBackupNow; }
            set { Step.RunBackupNow = value; OnPropertyChanged(string.Empty); }
        }

        public bool IgnorePolicy
        {
            get { return Step.IgnorePolicy; }
            set { Step.IgnorePolicy = value; OnPropertyChanged(string.Empty); }
        }

        public bool IsNotIgnorePolicy
        {
            get { return !IgnorePolicy; }
        }

        public bool RunScheduledBackup
        {
            get { return Step.RunScheduledBackup; }
            set { Step.RunScheduledBackup = value; OnPropertyChanged(string.Empty); }
        }

        /// <summary>
        /// Turning it on asks for the Windows account the task runs under; without one it stays
        /// off.
        /// </summary>
        public bool RunWhenNotLoggedOn
        {
            get { return Step.RunWhenNotLoggedOn; }
            set
            {
                if (value && Step.WindowsCredentials == null)
                {
                    Step.WindowsCredentials = View.GetCredentials();
                    if (Step.WindowsCredentials == null) value = false;
                }
                Step.RunWhenNotLoggedOn = value;
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Only an administrator chooses; for anyone else it follows the schedule.
        /// </summary>
        public bool EnableRunWhenNotLoggedOn
        {
            get { return WindowsUserContext.AmIInAdminGroup(); }
        }

        public TaskTimeBase TaskTime
        {
            get { return Step.TaskTime; }
            set { Step.TaskTime = value; OnPropertyChanged(string.Empty); }
        }

        public WindowsCredentials WindowsCredentials
        {
            get { return Step.WindowsCredentials; }
            set { Step.WindowsCredentials = value; OnPropertyChanged(string.Empty); }
        }

        public IEmailReportPresenter EmailReport
        {
            get { return Step.EmailReport; }
        }

        public void OnEmailTextBoxEntered()
        {
            EmailReport.OnEmailTextBoxEntered();
        }

        public void OnEmailTextBoxLeave()
        {
            EmailReport.OnEmailTextBoxLeave();
        }

        public ILocalBackupConfigurationPresenter LocalBackup
        {
            get { return Step.LocalBackupConfig; }
        }

        public void OnSelectLocalBackupFolderClicked()
        {
            LocalBackup.OnSelectFolderClicked();
        }

        public void OnSelectLocalBackupNetFolderClicked()
        {
            LocalBackup.OnSelectNetFolderClicked();
        }

        public bool FileFolderRemoveUnchangedEnabled
        {
            get { return Step.RemoveUnchangedRetentionPolicyEnabled; }
            set { Step.RemoveUnchangedRetentionPolicyEnabled = value; OnPropertyChanged(string.Empty); }
        }

        public int RemoveUnchangedAfterDays
        {
            get { return Step.RemoveUnchangedAfterDays ?? 0; }
            set { Step.RemoveUnchangedAfterDays = value; OnPropertyChanged(string.Empty); }
        }

        public bool RemoveUnchangedAfterDaysEnabled
        {
            get { return FileFolderRemoveUnchangedEnabled; }
        }

        public bool FileFolderRemoveDeletedEnabled
        {
            get { return Step.RemoveDeletedRetentionPolicyEnabled; }
            set { Step.RemoveDeletedRetentionPolicyEnabled = value; OnPropertyChanged(string.Empty); }
        }

        public int RemoveDeletedAfterDays
        {
            get { return Step.RemoveDeletedAfterDays ?? 0; }
            set { Step.RemoveDeletedAfterDays = value; OnPropertyChanged(string.Empty); }
        }

        public bool RemoveDeletedAfterDaysEnabled
        {
            get { return FileFolderRemoveDeletedEnabled; }
        }

        public void ShowCacheSpaceWarning(VALSAFEN.Client.Core.AccountManagement.User.Account account, long backupsetSize)
        {
            View.ShowCacheSpaceWarning(account, backupsetSize);
        }
    }
}
