using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters.Core;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The server backup step's page: the databases of the context's servers, the ones chosen
    /// for backup (each needs its temp backup folder) and the connection test of a database,
    /// which asks the view for a SQL Server login where the stored one does not connect.
    /// </summary>
    public class ServerBackupStepPresenter : WizardStepPresenter<ServerBackupStep, IServerBackupStepView>, IServerBackupStepPresenter
    {
        public ServerBackupStepPresenter(ServerBackupStep step) : base(step)
        {
        }

        public Account Account
        {
            get { return Step.Account; }
        }

        public long BackupsetSize
        {
            get { return Step.BackupsetSize; }
            set { Step.BackupsetSize = value; OnPropertyChanged(nameof(BackupsetSize)); }
        }

        public ServerUnit ServerUnit
        {
            get { return Step.ServerUnit; }
        }

        public IEnumerable<ServerUnit> Servers
        {
            get { return Step.Servers; }
        }

        public List<ServerDatabase> GetServerDatabases()
        {
            return Step.Databases.ToList();
        }

        /// <summary>
        /// A database signed in to with a SQL Server login that does not connect gets a login from
        /// the view; none given cancels.
        /// </summary>
        public List<ServerDatabase> GetServerDatabasesAskCred(out bool cancelled)
        {
            cancelled = false;
            var databases = GetServerDatabases();
            foreach (var db in databases.Where(d => !d.WindowsAuthorizationUsed && TestServerConnection(d) != null))
            {
                var credentials = View.AskCredentials(db.ServerUnit.Name);
                if (credentials == null)
                {
                    cancelled = true;
                    return new List<ServerDatabase>();
                }
                db.User = credentials.Login;
                db.Password = credentials.Password;
            }
            return databases;
        }

        public void Validate()
        {
            OnPropertyChanged(nameof(IsValid));
        }

        /// <summary>
        /// Null when the database's server connects, else why not.
        /// </summary>
        public string TestServerConnection(ServerDatabase db)
        {
            try
            {
                MsSqlDatabaseHelper.GetServerConnection(db).Connect();
                return null;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Null when the database can be backed up as chosen: it needs its temp backup folder.
        /// </summary>
        public string ValidateDatabase(ServerDatabase db)
        {
            return string.IsNullOrEmpty(db.TempBackupFolder) ? "Choose the temp backup folder of " + db.Name + "." : null;
        }

        public void SelectDatabase(ServerDatabase db, bool selected)
        {
            db.SelectedForBackup = selected;
            Step.SelectDatabaseToBackup(db, selected);
            Validate();
        }

        public void CloseView()
        {
            View.Close();
        }
    }
}
