/*
 * Backs a first-run page where the user picks a startup mode. The easy choice opens the startup
 * wizard, and its callback turns on easy backup on the server, clears the first-launch flag, saves
 * the account, applies the remote file and folder policy, and starts online backup. The advanced
 * choice reports its mode to the selectionCompleted callback before opening the wizard. Skip
 * reports None, and close reports the current StartupMode. Each command is created on first read
 * and cached in its field.
 */
using System;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Properties;

namespace PresentationLibW.ViewModel
{
    public class WelcomePageViewModel : NotificationObject
    {
        private readonly Action<StartupModes> _selectionCompleted;
        private ICommand _advancedSelectedCommand;
        private ICommand _easySelectedCommand;
        private ICommand _skipCommand;
        private ICommand _closeCommand;
        private StartupModes _startupMode;

        public WelcomePageViewModel(Action<StartupModes> selectionCompleted)
        {
            _selectionCompleted = selectionCompleted;
        }

        public ICommand EasySelectedCommand => _easySelectedCommand ??= new DelegateCommand(() =>
        {
            StartupMode = StartupModes.EasyBackup;
            // The callback ignores its argument, so these setup steps run whenever the wizard
            // calls it; unlike the other commands, this one never invokes _selectionCompleted.
            UIContextHolder.Context.ShowStartupWizard(StartupMode, _ =>
            {
                Account.InfiniscaleServer.ChangeEasybackupState(true, System.Threading.CancellationToken.None);

                Account.IsFirstAppLaunch = false;
                new VALSAFEN.Client.Core.DB.Repositories.AccountRepository(VALSAFEN.Client.Core.DB.DB.Config()).Save(Account);

                new VALSAFEN.Client.Core.Engines.Backup.PolicyAppliers.FileFolderRemotePolicyApplier(Account)
                    .RequestAndApplyRemotePolicy();

                BackupScheduler.StartOnlineBackup(Account.Credentials);
            });
        });

        public ICommand AdvancedSelectedCommand => _advancedSelectedCommand ??= new DelegateCommand(() =>
        {
            StartupMode = StartupModes.Advanced;
            _selectionCompleted.Invoke(StartupMode);
            UIContextHolder.Context.ShowStartupWizard(StartupMode, completed => { });
        });

        /// <summary>
        /// Set only by the easy and advanced commands; until one of them runs, it holds the enum's
        /// default value, which CloseCommand then reports.
        /// </summary>
        public StartupModes StartupMode
        {
            get => _startupMode;
            private set
            {
                if (value == _startupMode)
                    return;
                _startupMode = value;

                OnPropertyChanged(() => StartupMode);
                OnPropertyChanged(() => EasySelectedCommand);
                OnPropertyChanged(() => AdvancedSelectedCommand);
                OnPropertyChanged(() => CloseCommand);
            }
        }

        public ICommand SkipCommand => _skipCommand ??= new DelegateCommand(() =>
        {
            // Reports None whatever StartupMode currently holds.
            _selectionCompleted.Invoke(StartupModes.None);
        });

        public string TitleText => Resources.WelcomePage_Title.F(ApplicationSettings.ApplicationName);
        public ICommand CloseCommand => _closeCommand ??= new DelegateCommand(() =>
        {
            _selectionCompleted.Invoke(StartupMode);
        });
    }
}
