/*
 * Backs the file and folder backup screen. It reads the schedule from the online-backup scheduled
 * task and treats a backupset as existing when one is stored or smart-scan settings allow
 * scanning. Its start command runs online backup or opens the setup wizard depending on that
 * check. The last backup date comes from the shared last-backup repository for the file backup
 * type.
 */
using System.Globalization;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Integration.Scheduler2;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.SmartScanner;
using DorbeVex.Client.Library.Core.TaskSheduler;
using DorbeVex.Client.Library.Repositories;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.Common;
using DorbeVex.ObraLio.Contracts;
using TaskService = DorbeVex.Client.Library.Core.TaskSheduler.TaskService;

namespace PresentationLibW.ViewModel
{
    internal sealed class FileBackupViewModel : BackupBaseViewModel
    {
        private string backupSchedule;
        private readonly LastBackupDateRepository lbRepository = new LastBackupDateRepository();

        public FileBackupViewModel(GenericHomePageViewModel parentViewModel, Build build)
            : base(parentViewModel, build, BackupOption.File)
        {
            StartBackupCommand = new DelegateCommand(StartFilesBackupExecute);
            RunSetupWizardCommand = new DelegateCommand(StartCloudBackupWizardExecute);
            RemoveBackupCommand = new DelegateCommand(StartRemoveBackupExecute);
        }

        public override DelegateCommand RunSetupWizardCommand { get; set; }
        public override DelegateCommand StartBackupCommand { get; set; }
        public override DelegateCommand RemoveBackupCommand { get; set; }
        public override string BackupSchedule
        {
            get
            {
                // Only a non-empty result is cached, so an empty schedule text is recomputed on
                // every read, while a cached text is never refreshed.
                if (!string.IsNullOrEmpty(backupSchedule))
                {
                    return this.backupSchedule;
                }
                return this.backupSchedule = GetBackupSchedule();
            }
        }

        private static string GetBackupSchedule()
        {
            using (var scheduler = new Scheduler())
            {
                string OnlineBackupTaskName = TaskService.GetOnlineBackupTaskName(Global.Account.Login);
                // The task is looked up by the per-login online-backup task name and is null when
                // no such task exists.
                Task task = scheduler.OpenTask(OnlineBackupTaskName);
                // On the first launch the N/A text is returned even if a task was found.
                if (Global.Account.IsFirstAppLaunch)
                {
                    return Resources.FileBackupViewModel_GetBackupSchedule_N_A;
                }
                if (task != null)
                {
                    // Only the first trigger and the first action's arguments describe the
                    // schedule; any further triggers are ignored.
                    string str = TaskTimeBase
                        .CreateTaskTime(task.Definition.Triggers[0], task.FirstAction().Arguments)
                        .ToString();
                    // Upper-cases only the first character; for example "every day at noon"
                    // becomes "Every day at noon" and the rest is kept as is.
                    return str.First().ToString(CultureInfo.InvariantCulture).ToUpper() + string.Join("", str.Skip(1));
                }
                return Resources.FileBackupViewModel_GetBackupSchedule_N_A;
            }
        }

        public override bool IsBackupsetAlreadyExist
        {
            get
            {
                // Both sources are read fresh on every access of this property.
                var scanSettingsRepository = new ScanSettingsRepository(Global.Account, DB.Config());
                SmartScannerSettings scanSettings = scanSettingsRepository.Load();
                // True when a File backupset is stored for the login, or when smart-scanner
                // settings exist and do not disable scanning; missing settings count as no scan.
                bool hasFileSelectionScans = new BackupsetRepository().HasBackupset(Global.Account.Login, BackupOption.File) ||
                                             (scanSettings != null && !scanSettings.DoNotScan);
                return hasFileSelectionScans;
            }
        }

        protected override string GetLastBackupDate()
        {
            var lastBackupDate = this.lbRepository.GetLastBackupDate(this.parentViewModel.Account.Login, BackupType.File);
            // The repository reports a missing date as default(DateTime), which is shown as the
            // never text.
            if (lastBackupDate == default(System.DateTime))
            {
                return Resources.FileBackupViewModel_GetLastBackupDate_Never;
            }

            return string.Format(LocalizationManager.GetApplicationCulture(), "{0:dd MMM yyyy}", lastBackupDate);
        }

        private void StartFilesBackupExecute()
        {
            if (this.IsBackupsetAlreadyExist)
            {
                // A true result from the refresh and MFA check stops the start, so no online
                // backup is launched.
                if (this.RefreshAuthAndHardCheckMfa())
                    return;
                TaskService.StartOnlineBackup(Global.Account.Login, false);
            }
            else
            {
                this.StartCloudBackupWizardExecute();
            }
        }

        private void StartCloudBackupWizardExecute()
        {
            if (this.RefreshAuthAndHardCheckMfa())
                return;

            // The shared wizard context from the build is reused: account settings are reloaded
            // and the refreshed global account is assigned before the wizard is built from it.
            var onlineBackupWizardContext = build.Context;
            Global.Account.ReloadSettings();
            onlineBackupWizardContext.Account = Global.Account;
            var wizard = build.WizardBuilder.BuildOnlineBackupWizard(onlineBackupWizardContext);
            parentViewModel.OpenSetupWizard(wizard);

        }

        private void StartRemoveBackupExecute()
        {
            RemoveBackupset(BackupsetSweeper.RemoveFileFolderBackupset,
                            Resources.FileBackupViewModel_StartRemoveBackupExecute_File_and_Folder);
        }
    }
}
