using System.Windows.Forms;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Views.Core;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The server scheduler step's page in plainest form: check boxes for back up now, on a
    /// schedule and when not logged on, the start time, the full and incremental intervals and the
    /// e-mail report address, bound to the presenter.
    /// </summary>
    public class ServerSchedulerStepView : ViewUserControl<IServerSchedulerStepPresenter>, IExchangeSchedulerStepView
    {
        private readonly FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };

        public ServerSchedulerStepView()
        {
            Controls.Add(panel);
        }

        public bool DoShowInstruction
        {
            get { return true; }
        }

        protected override void OnPresenterConnected(IServerSchedulerStepPresenter presenter)
        {
            AddCheckBox("Back up now", "BackUpNow", presenter);
            AddCheckBox("Back up on a schedule", "RunScheduled", presenter);
            AddCheckBox("Run when not logged on", "RunWhenNotLoggedOn", presenter);
            var start = new DateTimePicker { Name = "dtpStartTime", Format = DateTimePickerFormat.Time, ShowUpDown = true };
            start.DataBindings.Add("Value", presenter, "StartTime", false, DataSourceUpdateMode.OnPropertyChanged);
            panel.Controls.Add(start);
            AddDays("nudFullBackupDaysInterval", "FullBackupDaysInterval", presenter);
            AddDays("nudIncrementalBackupDaysInterval", "IncrementalBackupDaysInterval", presenter);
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

        private void AddDays(string name, string property, object source)
        {
            var days = new NumericUpDown { Name = name, Minimum = 1, Maximum = 365 };
            days.DataBindings.Add("Value", source, property, true, DataSourceUpdateMode.OnPropertyChanged);
            panel.Controls.Add(days);
        }

        public WindowsCredentials GetCredentials()
        {
            return null;
        }
    }
}
