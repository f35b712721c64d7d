/*
 * Wizard step where the user picks server databases for an Exchange or SQL Server backup and the
 * total size of the selection is computed. Selections are kept in a private set that gates
 * IsValid. Submit instead sums sizes from the context's own Databases by their SelectedForBackup
 * flag and writes the total back to the context. GetPresenter builds the view that matches the
 * context's BackupType, then checks the account's MFA state and closes the view with an error
 * message if that check throws. Most properties read straight through StepContext, so they need
 * the context to be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Domain;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.MVP.Views.Core;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    #region Server Backup Step

    public class ServerBackupStep : WizardStep<IServerBackupWizardContext>
    {
        public ServerBackupStep()
        {
            databases = new HashSet<ServerDatabase>();
        }

        /// <summary>
        /// Valid only with a context, at least one selected database, no size update in progress,
        /// and a non-empty TempBackupFolder on every selected database.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (StepContext == null) return false;
                if (databases.Count == 0) return false;
                if (IsUpdatingBackupsetSize) return false;

                //should not be any empty temp folders
                return databases.All(c => !string.IsNullOrEmpty(c.TempBackupFolder));
            }
        }

        bool isUpdatingBackupsetSize;

        /// <summary>
        /// Set from outside while the set size is being recalculated; while it is true, IsValid
        /// returns false.
        /// </summary>
        public bool IsUpdatingBackupsetSize
        {
            get { return isUpdatingBackupsetSize; }
            set { isUpdatingBackupsetSize = value; }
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

        public ServerUnit ServerUnit
        {
            get { return StepContext.ServerUnit; }
        }

        public IEnumerable<ServerUnit> Servers
        {
            get { return StepContext.Servers; }
        }

        public IEnumerable<ServerDatabase> Databases
        {
            get { return StepContext.Databases; }
        }

        /// <summary>
        /// Holds selections made through SelectDatabaseToBackup; being a hash set, selecting the
        /// same database twice keeps one entry and removing an unselected one does nothing.
        /// </summary>
        readonly HashSet<ServerDatabase> databases;

        public BackupType BackupType
        {
            get { return StepContext.BackupType; }
        }

        public override void Submit()
        {
            // Sums Size over databases flagged SelectedForBackup, seeded with 0L so an empty
            // selection yields 0; e.g. selected sizes of 100 and 250 give 350.
            BackupsetSize = Databases.Where(c => c.SelectedForBackup).Aggregate(0L, (c, e) => c + e.Size);
        }

        public override IWizardStepPresenter GetPresenter()
        {
            // The presenter is built before the MFA check so that CloseView can be called on it
            // when the check fails.
            var presenter = GetPresenterCore();
            try
            {
                Account.CheckMfaStateAndTerminate(false);
            }
            catch (Exception ex)
            {
                SysLog.Error(ex);

                // Defaults to the internal-error text; it is replaced with the no-connection text
                // only when InternetService reports the connection down.
                var message = Resources.ServerBackupStep_GetPresenter_Internal_error_occured__Please_try_again_later_;
                if (!InternetService.IsUp)
                {
                    message = Resources.ServerBackupStep_GetPresenter_No_Internet_connection__Please_try_again_later_;
                }

                ElriVia.Show(null, message, ElriViaButtons.OK, MessageBoxIcon.Error);
                presenter.CloseView();
            }

            return presenter;
        }

        protected virtual ServerBackupStepPresenter GetPresenterCore()
        {
            var view = GetView();
            var presenter = new ServerBackupStepPresenter(this);
            view.Presenter = presenter;
            return presenter;
        }

        protected ViewUserControl<IServerBackupStepPresenter> GetView()
        {
            // Only Exchange and MsSql have views; any other BackupType returns null.
            switch (BackupType)
            {
                case BackupType.Exchange:
                    return new ExchangeBackupStepView();
                case BackupType.MsSql:
                    return new MsSqlBackupStepView();
            }

            return null;
        }

        public void SelectDatabaseToBackup(ServerDatabase db, bool selected)
        {
            if (selected)
                databases.Add(db);
            else
                databases.Remove(db);
        }
    }

    #endregion
}
