/*
 * Backs the Exchange backup screen. Its start command runs an Exchange backup through the task
 * service when an Exchange backupset is configured and otherwise opens the setup wizard; the
 * remove command deletes the Exchange backupset after confirmation.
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
    internal sealed class ExchangeBackupViewModel : BackupBaseViewModel
    {
        public ExchangeBackupViewModel(GenericHomePageViewModel parentViewModel, Build build)
            : base(parentViewModel, build, BackupOption.Exchange)
        {
            RunSetupWizardCommand = new DelegateCommand(StartExchangeBackupWizardExecute);
            StartBackupCommand = new DelegateCommand(this.StartExchangeBackupExecute);
            RemoveBackupCommand = new DelegateCommand(StartRemoveBackupExecute);
        }

        public override DelegateCommand StartBackupCommand { get; set; }
        public override DelegateCommand RunSetupWizardCommand { get; set; }

        public override bool IsBackupsetAlreadyExist
        {
            get
            {
                return Global.Account.HasConfiguredExchangeBackupset;
            }
        }

        protected override string GetLastBackupDate()
        {
            // A null date from the repository means no recorded Exchange backup and shows the
            // never text; otherwise it is formatted as two-digit day, abbreviated month and
            // four-digit year in the application culture.
            DateTime? lastBackupDate = ExchangeRepository.GetLastBackupDate(Global.Account.Login);
            if (lastBackupDate != null)
            {
                return string.Format(LocalizationManager.GetApplicationCulture(), "{0:dd MMM yyyy}", lastBackupDate);
            }
            return Resources.ExchangeBackupViewModel_GetLastBackupDate_Never;
        }

        private void StartExchangeBackupExecute()
        {
            if (IsBackupsetAlreadyExist)
            {
                // A true result from the account refresh and MFA check stops the start before the
                // backup task is launched.
                if (this.RefreshAuthAndHardCheckMfa())
                    return;

                TaskService.StartExchangeBackup(Global.Account.Login);
            }
            else
            {
                this.StartExchangeBackupWizardExecute();
            }
        }

        private void StartExchangeBackupWizardExecute()
        {
            if (this.RefreshAuthAndHardCheckMfa())
                return;

            // The wizard context takes ServiceClient as it is currently assigned, which is null if
            // none has been set yet.
            var context = new ExchangeBackupWizardContext(Global.Account, ServiceClient);
            var wizard = build.WizardBuilder.BuildExchangeBackupWizard(context);
            parentViewModel.OpenSetupWizard(wizard);
        }

        private void StartRemoveBackupExecute()
        {
            RemoveBackupset(BackupsetSweeper.RemoveExchangeServerBackupset,
                            Resources.ExchangeBackupViewModel_StartRemoveBackupExecute_MS_Exchange);
        }
    }
}
