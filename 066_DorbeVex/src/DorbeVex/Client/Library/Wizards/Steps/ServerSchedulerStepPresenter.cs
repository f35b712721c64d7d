using System;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Presenters.Core;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The server (SQL Server, Exchange) scheduler step's page: back up now or on a schedule, the
    /// start time and the full and incremental intervals, running when nobody is logged on (which
    /// asks the view for the Windows account) and the e-mail report. Each value is the step's own.
    /// </summary>
    public class ServerSchedulerStepPresenter : WizardStepPresenter<ServerSchedulerStep, IExchangeSchedulerStepView>, IServerSchedulerStepPresenter
    {
        public ServerSchedulerStepPresenter(ServerSchedulerStep step) : base(step)
        {
            step.EmailReport = new EmailReportPresenter(step.Account);
            step.EmailReport.PropertyChanged += (s, e) => OnPropertyChanged(nameof(IsValid));
        }

        public Account Account
        {
            get { return Step.Account; }
        }

        public string BackupsetSize
        {
            get { return Step.BackupsetSize.ToSizeString(); }
        }

        public bool BackUpNow
        {
            get { return Step.BackUpNow; }
            set { Step.BackUpNow = value; OnPropertyChanged(string.Empty); }
        }

        public bool RunScheduled
        {
            get { return Step.ScheduledBackup; }
            set { Step.ScheduledBackup = value; OnPropertyChanged(string.Empty); }
        }

        public DateTime StartTime
        {
            get { return Step.StartTime; }
            set { Step.StartTime = value; OnPropertyChanged(string.Empty); }
        }

        public short IncrementalBackupDaysInterval
        {
            get { return Step.IncrementalBackupDaysInterval; }
            set { Step.IncrementalBackupDaysInterval = value; OnPropertyChanged(string.Empty); }
        }

        public short FullBackupDaysInterval
        {
            get { return Step.FullBackupDaysInterval; }
            set { Step.FullBackupDaysInterval = value; OnPropertyChanged(string.Empty); }
        }

        /// <summary>
        /// Turning it on asks for the Windows account the tasks run under; without one it stays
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
    }
}
