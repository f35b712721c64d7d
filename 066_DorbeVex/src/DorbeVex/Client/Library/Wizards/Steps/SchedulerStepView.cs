using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Views.Core;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.UserControls;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The scheduler step's page in plainest form: check boxes for run now, run on a schedule and
    /// run when not logged on, the schedule's times (the schedule editor on the presenter's
    /// TaskTime), the e-mail report address, bound to the presenter.
    /// </summary>
    public class SchedulerStepView : ViewUserControl<ISchedulerStepPresenter>, ISchedulerStepView
    {
        private readonly FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };

        public SchedulerStepView()
        {
            Controls.Add(panel);
        }

        public bool DoShowInstruction
        {
            get { return true; }
        }

        protected override void OnPresenterConnected(ISchedulerStepPresenter presenter)
        {
            AddCheckBox("Back up now", "RunBackupNow", presenter);
            AddCheckBox("Back up on a schedule", "RunScheduledBackup", presenter);
            AddCheckBox("Run when not logged on", "RunWhenNotLoggedOn", presenter);
            var schedule = new ValsafenSheduleEdit { Name = "scheduleEdit", Task = presenter.TaskTime };
            schedule.TaskTimeChanged += taskTime => Presenter.TaskTime = taskTime;
            panel.Controls.Add(schedule);
            AddCheckBox("E-mail backup reports", "SendEmailReports", presenter.EmailReport);
            var email = new TextBox { Name = "txtEmailAddress", Width = 250 };
            email.DataBindings.Add("Text", presenter.EmailReport, "EmailAddress", false, DataSourceUpdateMode.OnPropertyChanged);
            email.Enter += (s, e) => Presenter.OnEmailTextBoxEntered();
            email.Leave += (s, e) => Presenter.OnEmailTextBoxLeave();
            panel.Controls.Add(email);
        }

        private void AddCheckBox(string text, string property, object source)
        {
            var box = new CheckBox { Text = text, Name = "chk" + property, AutoSize = true };
            box.DataBindings.Add("Checked", source, property, false, DataSourceUpdateMode.OnPropertyChanged);
            panel.Controls.Add(box);
        }

        public WindowsCredentials GetCredentials()
        {
            return null;
        }

        public void ShowCacheSpaceWarning(Account acc, long backupsetSize)
        {
        }

        public DialogResult ShowDialog(string text, ElriViaButtons buttons, MessageBoxIcon icon)
        {
            return ElriVia.Show(this, text, buttons, icon);
        }
    }
}
