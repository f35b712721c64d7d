/*
 * Backs the advanced image-stream backup screen. Start runs the image-stream backup task when a
 * backupset exists; otherwise the wizard path first re-applies the saved schedule for configured
 * folders, then opens the image-stream wizard with the stored settings. The last backup date uses
 * the image backup type in the shared repository.
 */
using System;
using System.Reflection;
using Microsoft.Practices.Prism.Commands;
using VALSAFEN.Client.Core.Domain;
using Operations.Logger;
using VALSAFEN.Client.Core.Logging;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Backup;
using DorbeVex.Client.Library.Core.PolicyAppliers;
using DorbeVex.Client.Library.Core.TaskSheduler;
using DorbeVex.Client.Library.Repositories;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Common;
using DorbeVex.ObraLio.Contracts;

namespace PresentationLibW.ViewModel
{
    internal class ImageStreamViewModel : BackupBaseViewModel
    {
        private ILog log = LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly LastBackupDateRepository lbRepository = new LastBackupDateRepository();
        private readonly IImageStreamRepository imageStreamRepository = new ImageStreamRepository(null, null);

        public ImageStreamViewModel(GenericHomePageViewModel parentViewModel, Build build)
            : base(parentViewModel, build, BackupOption.Advnd)
        {
            StartBackupCommand = new DelegateCommand(StartImageStreamBackupExecute);
            RunSetupWizardCommand = new DelegateCommand(RunImageStreamWizard);
            RemoveBackupCommand = new DelegateCommand(StartRemoveBackupExecute);
        }

        private void StartImageStreamBackupExecute()
        {
            if (this.IsBackupsetAlreadyExist)
            {
                if (base.RefreshAuthAndHardCheckMfa()) return;
                TaskService.StartImageStreamBackup(Global.Account);
            }
            else
            {
                this.RunImageStreamWizard();
            }
        }

        protected void RunImageStreamWizard()
        {
            if (base.RefreshAuthAndHardCheckMfa()) return;

            ImageStreamSettings imageStreamSettings = imageStreamRepository.GetSettings(Global.Account);

            // The schedule is re-applied only when the saved settings list at least one folder;
            // with no settings or no folders the wizard opens without this step.
            if (imageStreamSettings != null && imageStreamSettings.ImageStreamFolders != null &&
                imageStreamSettings.ImageStreamFolders.Count > 0)
            {
                // Run-as credentials are passed only when run-as is enabled; otherwise a null
                // credential is turned into the scheduled task identity.
                WindowsCredentials credentials = imageStreamSettings.RunAsEnabled
                    ? new WindowsCredentials(imageStreamSettings.RunAsUsername, imageStreamSettings.RunAsPassword)
                    : null;

                var applier = new ImageStreamScheduleApplier(Global.Account);
                applier.ApplySchedule(ScheduledTaskIdentity.FromCredentials(credentials), imageStreamRepository.GetFolders(Global.Account.Login, imageStreamSettings, null));
            }

            // The settings may be null here; the wizard context receives them as loaded.
            var wizard = build.WizardBuilder.BuildImageStreamWizard(new ImageStreamWizardContext(Global.Account, imageStreamSettings));
            parentViewModel.OpenSetupWizard(wizard);
        }

        protected void StartRemoveBackupExecute()
        {
            // RemoveBackupset shows the confirmation and result dialogs; this call supplies the
            // advanced-folder sweeper and its label.
            RemoveBackupset(BackupsetSweeper.RemoveAdvFolderBackupset, Resources.ImageStreamViewModel_StartRemoveBackupExecute_Advanced_folder);
        }

        public override bool IsBackupsetAlreadyExist
        {
            get { return imageStreamRepository.HasBackupset(Global.Account, string.Empty); }
        }

        protected override string GetLastBackupDate()
        {
            DateTime lastBackupDate = this.lbRepository.GetLastBackupDate(this.parentViewModel.Account.Login, BackupType.Image);
            // DateTime.MinValue marks no recorded image backup and shows the never text; other
            // dates use day, abbreviated month and year in the application culture.
            if (lastBackupDate == DateTime.MinValue)
            {
                return Resources.ImageStreamViewModel_GetLastBackupDate_Never;
            }
            return string.Format(LocalizationManager.GetApplicationCulture(), "{0:dd MMM yyyy}", lastBackupDate);
        }
    }
}
