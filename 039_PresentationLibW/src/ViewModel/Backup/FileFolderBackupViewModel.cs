/*
 * Supplies the file and folder backup tile, which is always available whenever the build and the
 * full UI allow it to show. It treats a backup as configured when either a backupset exists or
 * scan settings exist that allow scanning. The last backup date comes from a repository held for
 * the tile's lifetime. Backups start through the scheduler, and setup reloads account settings
 * before the wizard opens.
 */
using System;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService;
using VALSAFEN.Contracts.Shared;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.ObraLio.Contracts;

// ReSharper disable once CheckNamespace
namespace PresentationLibW.ViewModel.Backup
{
    internal sealed class FileFolderBackupViewModel : BackupBaseViewModel
    {
        private readonly LastBackupDateRepository _lbRepository = new LastBackupDateRepository();

        public FileFolderBackupViewModel(GenericHomePageViewModel parentViewModel)
            : base(parentViewModel, BackupOption.IsOnlineBackup)
        {
            UpdateIsVisible();
        }

        private void UpdateIsVisible()
        {
            IsVisible = Global.BuildLoader.Build.AvailableBackupTypes.HasFlag(BackupType.FileFolder) && IsFullUiVisible;
            // Always set true; the commands still stay disabled while IsVisible is false, because
            // IsAvailable includes IsVisible.
            IsAvailable = true;
        }

        protected override PageUrlType HistoryPageType =>
            PageUrlType.FileFolderBackupHistoryEvents;

        public override bool IsBackupsetAlreadyExist
        {
            get
            {
                // Every read builds new repositories and loads the scan settings again, so a
                // changed configuration shows on the next notification.
                var settings = new ScanSettingsRepository(Global.Account, DB.Config()).Load(false);
                // True when a stored backupset exists for the login, or when scan settings were
                // loaded and do not turn scanning off; missing settings alone count as not
                // configured.
                return new BackupsetRepository().HasBackupset(Global.Account.Login, BackupOption.IsOnlineBackup) ||
                       (settings != null && !settings.DoNotScan);
            }
        }

        public override string BackupTypeName => Resources.GenericHomePageView_FileFolderBackup_Label_Content;


        public override BackupTypes BackupTypeKey => BackupTypes.FileFolderBackup;

        public override string BackupButtonToolTip => Resources.WizardsHome_RunFileFolderBackup;

        public override string ConfigureButtonToolTip => Resources.WizardsHome_ConfigFileFolderBackup;

        protected override string GetLastBackupDate()
        {
            var lastBackinDate = _lbRepository.GetLastBackupDate(ParentViewModel.Account.Login, BackupType.FileFolder);
            // The repository's default DateTime value is taken as no backup recorded.
            var haveLastBackupDate = lastBackinDate != default(DateTime);
            var strDate = haveLastBackupDate
                ? // ReSharper disable once LocalizableElement
                string.Format(LocalizationManager.GetApplicationCulture(), "{0:dd MMM yyyy}", lastBackinDate)
                : Resources.FileBackupViewModel_GetLastBackupDate_Never;
            // Set while the text is built, so the flag follows each recomputation of
            // LastBackupDate.
            HaveLastBackupDate = haveLastBackupDate;

            return Resources.LastBackup + " " + strDate;
        }

        protected override void StartBackupInternal()
        {
            if (RefreshAuthAndHardCheckMfa())
                return;

            // Called with false as the second argument, and only when the check above returned
            // false.
            BackupScheduler.StartOnlineBackup(Global.Account.Credentials, false);
        }

        protected override void RunSetupWizard()
        {
            if (RefreshAuthAndHardCheckMfa())
                return;

            var context = Global.BuildLoader.BuildUi().Context;
            // Account settings are reloaded before being assigned to the shared UI context, so the
            // wizard starts from the stored settings.
            Global.Account.ReloadSettings();
            context.Account = Global.Account;
            var wizard = Global.BuildLoader.BuildUi().WizardBuilder.BuildOnlineBackupWizard(context);
            UIContextHolder.Context.OpenSetupWizard(wizard, ApplicationSettings.IntegrateFfWizardToHomePage);
        }

        protected override void RemoveBackup()
        {
            // Uses the base confirmation and result-message flow with the file-and-folder removal.
            RemoveBackupset(BackupsetSweeper.RemoveFileFolderBackupset, Resources.FileBackupViewModel_StartRemoveBackupExecute_File_and_Folder);
        }
    }
}
