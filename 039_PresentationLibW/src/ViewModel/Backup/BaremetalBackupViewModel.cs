#if WinBM

using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Domain;
using System;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Properties;
using DorbeVex.ObraLio.Contracts;

namespace PresentationLibW.ViewModel.Backup
{
    internal sealed class BaremetalBackupViewModel : BackupBaseViewModel
    {
        private static System.Timers.Timer _refreshVisibilityTimer;
        private bool _isBackupsetAlreadyExists;
        
        public BaremetalBackupViewModel(GenericHomePageViewModel parentViewModel) :
            base(parentViewModel, BackupOption.IsBareMetal)
        {
            UpdateIsVisible();
            
            if (_refreshVisibilityTimer != null || IsSdkInstalled())
                return;

            _refreshVisibilityTimer = new System.Timers.Timer(10000) { AutoReset = true };
            _refreshVisibilityTimer.Elapsed += (_, _) => UpdateIsVisible();
            _refreshVisibilityTimer.Start();
        }

        protected override PageUrlType HistoryPageType => PageUrlType.BaremetalBackupHistoryEvents;

        public override bool ShowLastBackup => false;

        public override bool IsBackupsetAlreadyExist => _isBackupsetAlreadyExists;

        public override string BackupButtonToolTip
        {
            get
            {
                return Resources.WizardsHome_RunJalleroBackup;
            }
        }

        public override string ConfigureButtonToolTip
        {
            get
            {
                return Resources.WizardsHome_JalleroDescription;
            }
        }

        public override string BackupTypeName => Resources.GenericHomePageView_BareMetal_Label_Content;

        public override BackupTypes BackupTypeKey => BackupTypes.BaremetalBackup;

        public string CreateBaremetalISOButtonToolTip => Resources.WizardsHome_BaremetalCreateISODescription;
        
        private void UpdateIsVisible()
        {
            if (Design.Mode)
            {
                IsVisible = true;
                return;
            }

            if (ApplicationSettings.ForceToShowBareMetal)
            {
                IsVisible = true;
                IsAvailable = true;
                return;
            }

            if (Global.BuildLoader.Build.AvailableBackupTypes.HasFlag(DorbeVex.ObraLio.Contracts.BackupType.BareMetal)
                && IsSdkInstalled())
            {
                // bare metal shouldn't be visible if not enabled in account
                IsVisible = Global.Account.EnabledFeatures.BareMetal;
                IsAvailable = Global.Account.EnabledFeatures.BareMetal;
            }
        }

        public override void RefreshBackupsetExists()
        {
            Account currentAccount = Global.Account;
            Task.Factory.StartNew(() =>
            {
                bool backupsetAlreadyExists =
                    new InfiniscaleServer(currentAccount.Credentials).GetBareMetalSettings(
                            () => currentAccount.AuthToken,
                            () => currentAccount.RefreshInformation(false),
                            CancellationToken.None)
                        != null;

                if (_isBackupsetAlreadyExists != backupsetAlreadyExists)
                {
                    _isBackupsetAlreadyExists = backupsetAlreadyExists;
                    OnPropertyChanged("IsBackupsetAlreadyExist");
                }
            });
        }

        protected override string GetLastBackupDate() => string.Empty;

        protected override void StartBackupInternal()
        {
            BackupScheduler.StartBareMetalBackup(Global.Account.Credentials, false);
        }

        protected override void RunSetupWizard()
        {
            ParentViewModel.GoToBaremetalConfigPage();
        }

        protected override void RunRecoveryWizard()
        {
        }

        protected override void RemoveBackup()
        {
            RemoveBackupset(
                BackupsetSweeper.RemoveBaremetalBackupset,
                Properties.Resources.BaremetalViewModel_StartRemoveBackupExecute_Baremetal);
        }

        private bool IsSdkInstalled()
        {
            return true;
        }
    }
}
#endif
