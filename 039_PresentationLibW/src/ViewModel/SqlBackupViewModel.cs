/*
 * Backs the MS SQL backup screen. Existence comes from the account's configured SQL backupset
 * flag, and the schedule and last date come from a per-login SQL repository. Start either runs the
 * SQL backup task or opens the setup wizard.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using VALSAFEN.Client.Core.Domain;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.TaskSheduler;
using DorbeVex.Client.Library.Repositories;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Common;

namespace PresentationLibW.ViewModel
{
    internal sealed class SqlBackupViewModel : BackupBaseViewModel
    {
        private string _backupSchedule;

        public SqlBackupViewModel(GenericHomePageViewModel parentViewModel, Build build)
            : base(parentViewModel, build, BackupOption.MsSql)
        {
            RunSetupWizardCommand = new DelegateCommand(StartSqlBackupWizardExecute);
            StartBackupCommand = new DelegateCommand(this.StartSqlBackupExecute);
            RemoveBackupCommand = new DelegateCommand(StartRemoveBackupExecute);
        }

        public override bool IsBackupsetAlreadyExist
        {
            get
            {
                return Global.Account.HasConfiguredMsSqlBackupset;
            }
        }

        protected override string GetLastBackupDate()
        {
            // A new repository is created on each call; a null date is shown as the never text.
            var msSqlRepository = new MsSqlRepository(Global.Account.Login);
            DateTime? lastBackupDate = msSqlRepository.GetLastBackupDate();
            if (lastBackupDate != null)
            {
                return string.Format(LocalizationManager.GetApplicationCulture(), "{0:dd MMM yyyy}", lastBackupDate);
            }
            return Resources.SqlBackupViewModel_GetLastBackupDate_Never;
        }

        public override string BackupSchedule
        {
            get
            {
                // Cached only when non-empty, so an empty result is fetched again on the next
                // read; a cached text is never refreshed.
                if (!string.IsNullOrEmpty(_backupSchedule))
                {
                    return this._backupSchedule;
                }
                return this._backupSchedule = GetBackupSchedule();
            }
        }
        private string GetBackupSchedule()
        {
            var ms_Sql_Repository = new MsSqlRepository(Global.Account.Login);
            int? fullBackupInterval = ms_Sql_Repository.GetFullBackupInterval();
            int? differentialBackupInterval = ms_Sql_Repository.GetIncrementalBackupInterval();

            // Both intervals must be set; if either is null the N/A text is shown. For example,
            // full 7 and differential 1 fill placeholders 0 and 1 of the resource format string.
            if (differentialBackupInterval != null && fullBackupInterval != null)
            {
                return string.Format(Resources.SqlBackupViewModel_GetBackupSchedule_Full_every_0__Differential__1_FormatString, fullBackupInterval, differentialBackupInterval);
            }

            return Resources.BackupBaseViewModel_NotAvailable_N_A;
        }

        private void StartSqlBackupExecute()
        {
            if (IsBackupsetAlreadyExist)
            {
                // A true result from the account refresh and MFA check stops the start before the
                // SQL backup task is launched.
                if (this.RefreshAuthAndHardCheckMfa())
                    return;

                TaskService.StartMsSqlBackup(Global.Account.Login);
            }
            else
            {
                this.StartSqlBackupWizardExecute();
            }
        }

        private void StartSqlBackupWizardExecute()
        {
            if (this.RefreshAuthAndHardCheckMfa())
                return;

            // The context takes ServiceClient as it is currently assigned, which is null if none
            // has been set yet.
            var context = new MsSqlBackupWizardContext(Global.Account, ServiceClient);
            var wizard = build.WizardBuilder.BuildMsSqlBackupWizard(context);
            parentViewModel.OpenSetupWizard(wizard);
        }

        private void StartRemoveBackupExecute()
        {
            // RemoveBackupset handles the confirmation and result dialogs; this call supplies the
            // SQL Server sweeper and its label.
            RemoveBackupset(BackupsetSweeper.RemoveSqlServerBackupset,
                            Resources.SqlBackupViewModel_StartRemoveBackupExecute_MS_SQL_Server);
        }
    }
}
