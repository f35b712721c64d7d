using System.Linq;
using System.Windows.Forms;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Views.Core;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The server backup step's page in plainest form: the databases as a checked list (a check
    /// chooses one for backup) and the reason a chosen one cannot be backed up. The Exchange and
    /// SQL Server pages are this one.
    /// </summary>
    public class ServerBackupStepView : ViewUserControl<IServerBackupStepPresenter>, IServerBackupStepView
    {
        private readonly CheckedListBox databases = new CheckedListBox { Name = "lstDatabases", Dock = DockStyle.Fill, CheckOnClick = true };
        private readonly Label message = new Label { Name = "lblMessage", Dock = DockStyle.Bottom, Height = 40 };

        public ServerBackupStepView()
        {
            Controls.Add(databases);
            Controls.Add(message);
            databases.ItemCheck += (s, e) =>
            {
                var db = (ServerDatabase)databases.Items[e.Index];
                bool selected = e.NewValue == CheckState.Checked;
                Presenter.SelectDatabase(db, selected);
                message.Text = selected ? Presenter.ValidateDatabase(db) : string.Empty;
            };
        }

        public bool DoShowInstruction
        {
            get { return true; }
        }

        protected override void OnPresenterConnected(IServerBackupStepPresenter presenter)
        {
            FillDatabases();
        }

        public void FillDatabases()
        {
            databases.Items.Clear();
            foreach (var db in Presenter.GetServerDatabases())
            {
                databases.Items.Add(db, db.SelectedForBackup);
            }
        }

        public void Close()
        {
            Dispose();
        }

        public Credentials AskCredentials(string description)
        {
            return null;
        }
    }

    public class ExchangeBackupStepView : ServerBackupStepView
    {
    }

    public class MsSqlBackupStepView : ServerBackupStepView
    {
    }
}
