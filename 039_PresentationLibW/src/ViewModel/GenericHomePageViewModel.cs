/*
 * View model for the home page window, used when the form is not in design mode. Its constructor
 * builds five backup view models that share one agent service client and lists them in
 * BackupTypes. CurrentPage selects which page the view shows, and it decides what the close button
 * does and which tooltip it shows. Logout, wizard results and the close command end the session by
 * setting IsLogout, GoToClassicView or DialogResult before closing the home page form through
 * UIContextHolder. Most commands are thin wrappers that open folders or URLs through
 * ProcessHelper.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using PresentationLibW.ViewModel.Backup;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Recovery.GlobalEventNotifier;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.UI;
using ICommand = System.Windows.Input.ICommand;
using DorbeVex.Client.Library.UI.OldWizards;

namespace PresentationLibW.ViewModel
{
    public class GenericHomePageViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        /// <summary>
        /// Used only by ViewShown to announce that the home page has loaded.
        /// </summary>
        private readonly IGlobalNotifier _globalNotifier;
        private readonly ICommand _logoutFromDeviceCommand;
        /// <summary>
        /// Created on first read and then cached, so the same command instance and CanExecute
        /// predicate are returned each time.
        /// </summary>
        private ICommand _showBackupPoliciesCommand;
        public ObservableCollection<IBackupViewModel> BackupTypes { get; } = new();
        private readonly DelegateCommand _logoutCommand;
        /// <summary>
        /// Set only when the wizard result is RetryLogin.
        /// </summary>
        private System.Windows.Forms.DialogResult _dialogResult;
        private bool _goToClassicView;
        private bool _isLogout;
        private Visibility _visible;
        /// <summary>
        /// Changed only through the private CurrentPage setter, which also raises the related
        /// notifications.
        /// </summary>
        private HomePageModes _currentPage;
        private ICommand _windowClosingCommand;

        public GenericHomePageViewModel(IAgentServiceClient serviceClient)
        {
            // In design mode the constructor returns at once, so the child view models, commands
            // and notifier stay null and BackupTypes stays empty.
            if (Design.Mode)
            {
                return;
            }

            _globalNotifier = new GlobalNotifier();

            LicenseService = new ProductLicenseService(AuthServiceFactory.Create(), Account.Credentials);
            // Each backup view model gets this instance as its parent and the same service client;
            // WindowClosingCommand later clears the client on all five.
            FileBackupViewModel = new FileFolderBackupViewModel(this) { ServiceClient = serviceClient };
            SqlBackupViewModel = new MsSqlBackupViewModel(this) { ServiceClient = serviceClient };
            MsExchangeViewModel = new ExchangeBackupViewModel(this) { ServiceClient = serviceClient };
            ImageStreamViewModel = new ImageStreamViewModel(this) { ServiceClient = serviceClient };
            BackupPoliciesViewerViewModel = new BackupPoliciesViewerViewModel(this);
            BaremetalBackupViewModel = new BaremetalBackupViewModel(this) { ServiceClient = serviceClient };

            // The order of these adds is the order in BackupTypes: file, image, Exchange, SQL,
            // then bare metal. The policies viewer is not a backup type and is not added.
            BackupTypes.Add(FileBackupViewModel);
            BackupTypes.Add(ImageStreamViewModel);
            BackupTypes.Add(MsExchangeViewModel);
            BackupTypes.Add(SqlBackupViewModel);
            BackupTypes.Add(BaremetalBackupViewModel);

            _logoutCommand = new DelegateCommand(LogoutCommandExecute);
            _logoutFromDeviceCommand = new DelegateCommand(LogoutFromDeviceCommandExecute);

            // AccountTypeText is computed from the account's security type, so a change to that
            // type must raise a change notification for the text. The handler is not detached.
            Account.SecureTypeChanged += (sender, args) => { OnPropertyChanged(() => AccountTypeText); };

            // Computed once here: the menu is hidden whenever the account's policy types include
            // the SelectedByUser flag, and a later change to the flags does not update it.
            RemoveBackupSetMenuVisible = !Account.BackupPolicyTypes.HasFlag(BackupPolicyTypes.SelectedByUser);
        }
        
        /// <summary>
        /// <see cref="BackupPoliciesViewerViewModel"/>
        /// </summary>
        public BackupPoliciesViewerViewModel BackupPoliciesViewerViewModel { get; }

        public IBackupViewModel BaremetalBackupViewModel { get; }

        /// <summary>
        /// The welcome view model keeps this callback. When it reports a startup mode, the page
        /// switches back to the home page first and then passes the mode to completed, which may be
        /// null.
        /// </summary>
        public void GoToWelcomePage(Action<StartupModes> completed)
        {
            WelcomePageViewModel = new WelcomePageViewModel(startupMode =>
            {
                CurrentPage = HomePageModes.HomePage;
                completed?.Invoke(startupMode);
            });
            CurrentPage = HomePageModes.WelcomePage;
        }

        public void GoToBaremetalConfigPage()
        {
            CurrentPage = HomePageModes.BaremetalConfig;
        }

        internal void WizardAction(FinishResult wizardResult)
        {
            // When this check returns true, the wizard result is ignored and the method does
            // nothing more.
            if (AccountExtensions.RefreshInformationAndCheckMfa(Account))
            {
                return;
            }

            switch (wizardResult)
            {
                case FinishResult.Restore:
                case FinishResult.ApiConsoleConnect:
                    Show();
                    break;
                // The flag is set before the form closes, so it is already true when the close is
                // handled. StartRestoreWizardCommand also reaches this case.
                case FinishResult.ClassicConsoleConnect:
                    GoToClassicView = true;
                    UIContextHolder.Context.FrmWizardHomePage.Close();
                    break;
                case FinishResult.Logout:
                    UIContextHolder.Context.FrmWizardHomePage.Close();
                    break;
                // Retry is stored before the form closes so that the close can be read as a
                // request to log in again. FinishResult values not listed here have no effect.
                case FinishResult.RetryLogin:
                    DialogResult = System.Windows.Forms.DialogResult.Retry;
                    UIContextHolder.Context.FrmWizardHomePage.Close();
                    break;
            }
        }

        private void LogoutCommandExecute()
        {
            IsLogout = true;
            UIContextHolder.Context.FrmWizardHomePage.Close();
        }

        /// <summary>
        /// Does the same as a normal logout, but first calls UnTieAccount with the current login.
        /// </summary>
        private void LogoutFromDeviceCommandExecute()
        {
            IsLogout = true;
            BackupsetSweeper.UnTieAccount(Account.Login);
            UIContextHolder.Context.FrmWizardHomePage.Close();
        }

        private void Show()
        {
            Visible = Visibility.Visible;
        }

        /// <summary>
        /// Fires the loaded event first, then asks each of the five backup view models to check
        /// again whether its backup set exists.
        /// </summary>
        public void ViewShown()
        {
            _globalNotifier.FireHomePageLoadedEvent();

            FileBackupViewModel.RefreshBackupsetExists();
            ImageStreamViewModel.RefreshBackupsetExists();
            MsExchangeViewModel.RefreshBackupsetExists();
            SqlBackupViewModel.RefreshBackupsetExists();
            BaremetalBackupViewModel.RefreshBackupsetExists();
        }

        public void RefreshBackupsetExists()
        {
        }

        /// <summary>
        /// Drops the welcome view model and repeats the ViewShown refresh, so the home page shows
        /// current backup set state after it returns from another page.
        /// </summary>
        public void GoToHomePage()
        {
            CurrentPage = HomePageModes.HomePage;
            WelcomePageViewModel = null;
            ViewShown();
        }

        public void GoToWinFormsHost()
        {
            CurrentPage = HomePageModes.WinFormsHost;
        }

        public IBackupViewModel FileBackupViewModel { get; }
        public IBackupViewModel SqlBackupViewModel { get; }
        public IBackupViewModel ImageStreamViewModel { get; }
        public IBackupViewModel MsExchangeViewModel { get; }

        /// <summary>
        /// Each read of this property creates a new command instance, as do the other
        /// expression-bodied command properties below.
        /// </summary>
        public ICommand OpenSupportLink => new DelegateCommand(() => ProcessHelper.RunProcess(RebrandingHolder.ContactUrl));

        public WelcomePageViewModel WelcomePageViewModel { get; private set; }

        public Visibility Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                OnPropertyChanged(() => Visible);
            }
        }

        public bool IsLogout
        {
            get => _isLogout;
            set
            {
                _isLogout = value;
                OnPropertyChanged(() => IsLogout);
            }
        }

        public bool GoToClassicView
        {
            get => _goToClassicView;
            set
            {
                _goToClassicView = value;
                OnPropertyChanged(() => GoToClassicView);
            }
        }

        public System.Windows.Forms.DialogResult DialogResult
        {
            get => _dialogResult;
            set
            {
                _dialogResult = value;
                OnPropertyChanged(() => DialogResult);
            }
        }

        public double HomePageLocationLeft { get; set; }
        public double HomePageLocationTop { get; set; }

        public Account Account => Global.Account;

        public string AccountUsedText
        {
            get
            {
                return Account.UsedSpace.ToSizeString();
            }
        }

        public long AccountUsedProgress
        {
            get
            {
                // Zero or negative usage is returned as it is. Unlimited accounts show a fixed
                // fifth of AccountSize, whatever their usage: for example, an AccountSize of 500
                // gives 100.
                if (Account.UsedSpace <= 0)
                {
                    return Account.UsedSpace;
                }

                if (Account.IsUnlimited)
                {
                    return Account.AccountSize / 5;
                }

                return Account.UsedSpace;
            }
        }

        public string AccountSizeText
        {
            get
            {
                // Unlimited accounts show a resource string instead of a size.
                if (!Account.IsUnlimited)
                {
                    return Account.AccountSize.ToSizeString();
                }

                return Resources.GenericHomePageViewModel_AccountSizeText_Unlimited;
            }
        }

        public string AccountTypeText
        {
            get
            {
                // Built as the description of the security type, then the trial text if the
                // account is a trial, then the account suffix.
                var sb = new StringBuilder();
                sb.Append(Account.SecurityType.GetEnumDescription());

                if (Account.IsTrial)
                    sb.Append(Resources.GenericHomePageViewModel_AccountTypeText__Trial);
                
                sb.Append(Resources.GenericHomePageViewModel_AccountTypeText__Account);
                return sb.ToString();
            }
        }

        /// <summary>
        /// When EnvironmentName is set to X, the caption is followed by " (X)". When it is empty,
        /// null is concatenated, which adds nothing.
        /// </summary>
        public string WindowCaption => Global.BuildLoader.Build.WizardHomeAppCaption(Global.Account) + (ApplicationSettings.EnvironmentName.IsNullOrEmpty() ? null : " ({0})".F(ApplicationSettings.EnvironmentName));
        public bool UpgradeAvailable => Global.BuildLoader.Build.CanUpgrade;

        public IProductLicenseService LicenseService { get; }

        /// <summary>
        /// Replaces the {username} and {encryptpasswd} tags in the upgrade url.
        /// </summary>
        /// <param name="url">Url to modify</param>
        private string ReplaceUsernameAndPassword(string url)
        {
            // Replace changes every occurrence of the tag. Each value is percent-encoded with
            // EscapeDataString, so characters such as "&" or "/" in the login or password cannot
            // break the URL.
            if (url.Contains("{username}"))
            {
                url = url.Replace("{username}", System.Uri.EscapeDataString(Global.Account.Login));
            }

            if (url.Contains("{encryptpasswd}"))
            {
                url = url.Replace("{encryptpasswd}", System.Uri.EscapeDataString(Global.Account.PasswordEncForWeb));
            }

            return url;
        }

        public ICommand LogoutCommand => _logoutCommand;
        public ICommand LogoutFromDeviceCommand => _logoutFromDeviceCommand;

        /// <summary>
        /// Goes through WizardAction, so the account refresh and MFA check run first and the window
        /// closes with GoToClassicView set.
        /// </summary>
        public ICommand StartRestoreWizardCommand => new DelegateCommand(() => { WizardAction(FinishResult.ClassicConsoleConnect); });

        public ICommand OptionsCommand => new DelegateCommand(() => { UIContextHolder.Context.ShowOptions(); });

        public bool Recreate { get; set; }

        public ICommand AboutCommand => new DelegateCommand(() =>
        {
            using (var frmAbout = new FrmAbout() { Icon = ImageResource.ApplicationIcon })
                frmAbout.ShowDialog();
        });

        public ICommand GotoCsvReportsCommand => new DelegateCommand(() =>
        {
            try
            {
                // The folder is created if it is missing and then opened. Any failure, from the
                // folder path or from launching it, is logged and not rethrown.
                var path = ApplicationSettings.CsvReportsFolderFor(Global.Account.Login);

                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);

                ProcessHelper.RunProcess(path);
            }
            catch (Exception ex)
            {
                SysLog.Error("Cannot find reports folder." + System.Environment.NewLine + ex.Message);
            }
        });

        public ICommand GotoLogsCommand => new DelegateCommand(() =>
        {
            try
            {
                // Works like the CSV reports command, but for the shared logs folder instead of a
                // folder for each login.
                var path = ApplicationSettings.LogsFolder;

                if (!System.IO.Directory.Exists(path))
                    System.IO.Directory.CreateDirectory(path);

                ProcessHelper.RunProcess(path);
            }
            catch (Exception ex)
            {
                SysLog.Error("Cannot find logs folder." + System.Environment.NewLine + ex.Message);
            }
        });

        public ICommand UpgradeCommand => new DelegateCommand(() =>
        {
            // The upgrade URL is built first, and then any username and password tags in it are
            // filled in before it is opened.
            var url = UpgradeHelper.BuildUpgradeUrl(Global.Account.Credentials, UpgradePageSource.HomePage);

            url = ReplaceUsernameAndPassword(url);
            ProcessHelper.RunProcess(url);
        });

        public bool GotoClassicViewVisible => BuildSettings.ShowClassicView;
        public bool GotoWebPortalVisible => BuildSettings.ShowGoToWebPortal;
        public bool SupportLinkAvailable => BuildSettings.ShowSupportLink;

        public bool LogoutAvailable => BuildSettings.ShowLogout;
        public bool LogoutFromDeviceAvailable => false;

        public ICommand GotoWebPortalCommand => new DelegateCommand(() =>
        {
            // The token getter and the refresh callback are handed to ResolveUrl, which can read
            // the current auth token and refresh the account information while it resolves the
            // dashboard URL.
            var infinServer = new InfiniscaleServer(Account.Credentials, null);
            var redirectUrl = infinServer.ResolveUrl
            (
                PageUrlType.DashboardDefault,
                () => Account.AuthToken,
                () => { Account.RefreshInformation(false); }
            );

            ProcessHelper.RunProcess(redirectUrl);
        });

        public DelegateCommand CloseWindowCommand => new DelegateCommand(() =>
        {
            // Closes the window only from the home page. From any other page it returns to the
            // home page, which matches the tooltip chosen by ButtonCloseToolTip.
            switch (CurrentPage)
            {
                case HomePageModes.HomePage:
                    UIContextHolder.Context.FrmWizardHomePage.Close();
                    break;
                default:
                    GoToHomePage();
                    break;
            }
        });

        public string ButtonCloseToolTip
        {
            get
            {
                return CurrentPage == HomePageModes.HomePage
                    ? Resources.WizardsHome_Exit
                    : Resources.WizardView_ReturnToHomePageButton_Text;
            }
        }

        public bool HideAccountSize => BuildSettings.HideAccountSize;

        public HomePageModes CurrentPage {
            get {
                return _currentPage;
            }
            private set {
                // Setting the same value does nothing, so the refresh and the notifications below
                // run only on a real page change.
                if (_currentPage == value)
                {
                    return;
                }

                // The policies viewer is refreshed before the page value is stored and announced,
                // so it has loaded its data by the time the view switches to it.
                if (value == HomePageModes.BackupPoliciesViewer)
                {
                    BackupPoliciesViewerViewModel.RefreshCommand.Execute(null);
                }

                _currentPage = value;
                OnPropertyChanged("CurrentPage");
                // The tooltip is derived from CurrentPage, so it needs its own notification.
                OnPropertyChanged(() => ButtonCloseToolTip);
            }
        }

        public ICommand WindowClosingCommand
        {
            get {
                // Clears the service client on each of the five backup view models when the window
                // closes. The policies viewer was never given one.
                return _windowClosingCommand ??= new DelegateCommand(() =>
                {
                    FileBackupViewModel.ServiceClient = null;
                    ImageStreamViewModel.ServiceClient = null;
                    MsExchangeViewModel.ServiceClient = null;
                    SqlBackupViewModel.ServiceClient = null;
                    BaremetalBackupViewModel.ServiceClient = null;
                });
            }
        }

        public bool RemoveBackupSetMenuVisible { get; }

        public ICommand ShowBackupPoliciesCommand
        {
            get
            {
                // Enabled only while the account's BackupPolicyTypes has at least one flag set,
                // meaning its value is not zero.
                return _showBackupPoliciesCommand ??= new DelegateCommand(() =>
                {
                    CurrentPage = HomePageModes.BackupPoliciesViewer;
                }, () => (int) Global.Account.BackupPolicyTypes != 0);
            }
        }
    }
}
