/*
 * Drives the desktop client's window flow. The constructor parses arguments, runs shared
 * initialization and then shows either the login window or an automatic sign-in. Every window or
 * form it opens goes through one of the Start overloads, which subscribe OnClosed. When any screen
 * closes, OnClosed inspects its flags (logout, classic view, recreate, logged in) and opens the
 * next screen, or shuts the application down when none applies. Authorization decides between the
 * classic WinForms view and the wizard home page after a successful sign-in. Later prompts,
 * options and setup wizards are shown inside or on top of the page held in _frmWizardHomePage.
 */
#nullable disable

using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using Operations.Logger;
using PresentationLibW.View;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Schedule;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.Client.Core.Tools.Internet;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.SharedEverywhere.Exceptions;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.Backup.FileSystem;
using DorbeVex.Client.Library.Core.Impersonation;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Core;
using DorbeVex.Client.Library.MVP.Views;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.ObraLio.Contracts;
using Button = System.Windows.Controls.Button;
using ApplicationShutdownException = DorbeVex.Common.Exceptions.ApplicationShutdownException;
using MfaAuthException = VALSAFEN.Client.Core.Web.Impl.MfaAuthException;

namespace ValleLin
{
	/// <summary>
	/// This class acts as the brain of the program by controlling the flow 
	/// of the application.
	/// </summary>
	internal sealed class ValleLinContext : ApplicationContext, IContext
	{

		#region Fields

		/// <summary>
		/// Records whether the last wizard home page closed because of a logout. OnClosed reads it
		/// when a non-logged-in screen closes. For example, a user logs out, the login form
		/// appears, and then the user closes that form: auto-login is switched off and saved.
		/// </summary>
		private bool fIsLogoutCurrentForm;
		/// <summary>
		/// One bus per context. It is handed to SystemInternetConnection during initialization and
		/// exposed through GetEventBus.
		/// </summary>
		private readonly IEventBus _eventBus = new EventBus();
		/// <summary>
		/// Parsed command-line arguments. They decide auto-login, silent mode, environment and the
		/// startup delay. LocalBackupFilePath is also cleared here once it has been passed to the
		/// first home page.
		/// </summary>
		private readonly ValleLinArgs Args;
		private readonly IAgentServiceClient _agentServiceClient;
		/// <summary>
		/// Owns the account context used by the login view model. It supplies the startup wizard
		/// views and calls back into Authorization through its AuthorizationRequired event.
		/// </summary>
		private readonly StartupWizardRunner WizardRunner;
		/// <summary>
		/// The wizard home page currently in use. Start, FormsShowWizard and the recreate path
		/// replace it, and the options and setup-wizard methods render into it.
		/// </summary>
		private IFrmWizardHomePage _frmWizardHomePage;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Creates the ValleLin context. Defines the startup form.
		/// </summary>
		/// <param name="args">The arguments.</param>
        /// <param name="agentServiceClient">IAgentServiceClient actual type of the object depends on the mode application is running in</param>
        public ValleLinContext(string[] args, IAgentServiceClient agentServiceClient)
		{
			// Switches WPF to software rendering for the whole process, before any window is
			// created.
			RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;

			Args = new ValleLinArgs(args);

		    // The runner is built before initialization so the SessionEnding handler and the login
		    // form can use it.
		    WizardRunner = new StartupWizardRunner(Args);

            // Authorization requests raised by the runner get the same result as the sign-in paths
            // here: false for a null account, otherwise true after the next screen is shown.
            WizardRunner.AuthorizationRequired += (sender, e) => e.Result = Authorization(e.Account);

		    ResourceOverrider.OverrideResourceManagers();

            _agentServiceClient = agentServiceClient;

            // An environment passed on the command line is applied before CommonAppInitialization,
            // so the web setup and factories see it.
            if (!String.IsNullOrEmpty(Args.Environment))
            {
                ChangeEnvironment(Args.Environment);
            }

            //General initializing for all modes
            CommonAppInitialization();

	        // Must run after CommonAppInitialization, because auto-login uses
	        // Global.AuthServiceFactory, which is assigned there.
	        ShowLogin();
		}

        #endregion Constructors

        #region Properties
        /// <summary>
        /// Exposes the same field that _SetFrmWizardHomePage and FormsShowWizard assign.
        /// </summary>
        public IFrmWizardHomePage FrmWizardHomePage => _frmWizardHomePage;

	    /// <summary>
	    /// Single setter used by Start and the recreate path to record the current home page.
	    /// </summary>
	    private void _SetFrmWizardHomePage(IFrmWizardHomePage frm) => _frmWizardHomePage = frm;

       

        /// <summary>
        /// Returns the same bus instance that the internet connection service was initialized with.
        /// </summary>
        public IEventBus GetEventBus() => _eventBus;

        #endregion Properties

        #region Methods

        #region Startup Methods

        /// <summary>
        /// The condition groups as ShouldRunWizard || (AutoLogin &amp;&amp; !IsSilentMode). Wizard
        /// arguments therefore force auto-login even in silent mode, while a stored AutoLogin
        /// setting is ignored in silent mode. Every other case opens the plain login window.
        /// </summary>
        private void ShowLogin()
        {
            //If an account already exists, log them in, otherwise
            //let them create a login
            if (Args.ShouldRunWizard || Config.Instance.AutoLogin && !Global.IsSilentMode)
            {
                PerformAutoLogin();
            }
            else if (Args.SilentMode)
            {
                Start(GetLoginForm(), null);
            }
            else
            {
                Start(GetLoginForm(), null);
            }
        }

        /// <summary>
        /// Performs the "Auto login" action: check out default login/password and perform Sign In, then process result of auth and show appropriated forms
        /// </summary>
        private void PerformAutoLogin()
        {
            // Stays null when authentication throws. In the wizard-argument case that null then
            // reaches Authorization, which returns false and shuts the app down.
            Account account = null;
            string login = null, password = null;
            try
            {

                // Wizard launches take credentials from the command line instead of the saved
                // account.
                if (Args.ShouldRunWizard)
                {
                    login = Args.Login;
                    password = Args.Password;
                }
                else
                {
                    // Otherwise the password comes from the locally stored account of the last
                    // login. A missing account leaves it null.
                    login = Config.Instance.LastLogin;
                    if (!String.IsNullOrEmpty(login))
                    {
                        Account acc = Global.AccountRepository.Load(login);
                        password = acc?.Password;
                    }
                }

                // Without a password there is nothing to auto-submit, so the normal login window
                // is shown instead.
                if (String.IsNullOrEmpty(password))
                {
                    //SettingLastLogin or password is empty
                    Start(GetLoginForm(), null);
                    return;
                }

                var authService = Global.AuthServiceFactory.Create();
                account = authService.Auth(
                    new Credentials()
                    {
                        Login = login,
                        Password = password
                    }, null, null);
            }
            catch (Exception e)
            {
                // A PIN request is not treated as an error in normal launches. The login window
                // opens and signs in again with the same credentials so the user can finish the
                // MFA step there.
                if (!Args.ShouldRunWizard && e is MfaAuthException ex && ex.AuthState == MfaAuthStateEnum.PinRequired)
                {
                    // The callback runs inside Start before window.Show. It quietly does nothing
                    // unless the credentials, the account context and a LoginViewModel with a
                    // sign-in view model are all present.
                    Start(GetLoginForm(), (window) =>
                    {
                        //Prefill login form and auth via Sign In
                        if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password) || WizardRunner.AccountContext == null)
                            return;

                        var viewModel = window.DataContext as LoginViewModel;
                        if (viewModel == null)
                            return;

                        if (viewModel.SignInViewModel == null)
                            return;

                        viewModel.SignInViewModel.Username = login;
                        viewModel.SignInViewModel.Password = password;
                        // Triggers the sign-in command immediately, so the user lands directly on
                        // the PIN step instead of retyping credentials.
                        viewModel.SignInViewModel.SignIn.Execute();
                    });

                    return;
                }

                // An unreachable service endpoint shows a localized communication message. Any
                // other exception shows its own text.
                string messageBoxText = e is System.ServiceModel.EndpointNotFoundException ? VALSAFEN.Client.Core.Properties.Resources.CommunicationErrorMessage : e.Message;
                SysLog.Error(e, "Hide this or die!");

                System.Windows.Forms.MessageBox.Show(messageBoxText, Global.RebrandingHolder.ApplicationCaptionBranded,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);

                // In normal launches the user falls back to manual login. Wizard launches continue
                // with a null account and end in shutdown below.
                if (!Args.ShouldRunWizard)
                {
                    Start(GetLoginForm(), null);
                    return;
                }
            }

            // A false result means no account to continue with. ExitThread ends the message loop,
            // and the exception aborts construction of the context.
            if (!Authorization(account))
            {
                ExitThread();
                throw new ApplicationShutdownException();
            }
        }

        #region Startup Wizard Methods

        #region For SilentMode launch

        /// <summary>
        /// Used in silent launches. It shows a warning box and then shuts the WPF application down,
        /// whatever the user clicks.
        /// </summary>
        public static void ShowAlert(string infoMessage)
        {
            ElriVia.Show(null, infoMessage, ElriViaButtons.OK, MessageBoxIcon.Warning);
            System.Windows.Application.Current.Shutdown();
        }

        #endregion For SilentMode launch

        //Change environment
        private void ChangeEnvironment(string environment)
        {
            // The web setup is rebuilt only when the changer reports that it actually switched
            // environments.
            if (EnvironmentChanger.ChangeEnvironment(environment, true))
            {
                Bootstrapper.SetupWeb();
            }
        }

        /// <summary>
        /// Performs process-wide setup shared by all launch modes. Most steps assign Global
        /// services that later methods depend on, so it has to run once, before any login or wizard
        /// screen.
        /// </summary>
        private void CommonAppInitialization()
        {
            SysLog.Debug("Init core app.");

            // On Windows session end, the wizard runner is force-closed.
            System.Windows.Application.Current.SessionEnding += Current_SessionEnding;

            if (Args.NewThread)
            {
                // Blocks the calling thread for 300000 ms (five minutes) before initialization
                // continues, when the NewThread argument is set.
                Thread.Sleep(300000);
            }

            // Makes relative paths resolve against the application folder.
            Environment.CurrentDirectory = ApplicationSettings.ApplicationFolder;

            // MSDN recommends saving the synhronization context at startup...
            // if the user needs it later on
		    Global.MainSynchronizationContext = SynchronizationContext.Current;

		    // Since Start.cs lives in the Library assembly, the manager factories MUST be
		    // a part of the Library assembly, even though the implementation is UI.
		    Global.ProtectManagerFactory = new ProtectManagerFactoryUi();
		    // Global.AuthServiceFactory is read by PerformAutoLogin, so this assignment must
		    // precede ShowLogin.
		    Global.AuthServiceFactory = new AuthServiceFactoryUi();
            Global.FileSystemCache = FileSystemCache.Instance;
		    Global.AppTerminator = new AppTerminator();
            Global.FileSystemProviderFactory = new FileSystemProviderFactory();
            Global.FileSystemCacheCalcFactory = new FileSystemCacheCalcFactoryUi();
            Global.BuildLoader = new BuildLoaderUi();

            // The connection object receives this context's event bus.
            InternetService.Init(new SystemInternetConnection(_eventBus));
            InternetSettings.Instance.ApplyProxy();

            // A build that is not authorized to run stops startup in the same way as a failed
            // auto-login: the loop exits and an ApplicationShutdownException is thrown.
            if (!Global.BuildLoader.Build.AuthorizedToRun)
            {
                SysLog.Warn("This version of the software is unauthorized to run.");
                SysLog.Info("Exit from application.");
                ExitThread();
                throw new ApplicationShutdownException();
            }

            // An installation id is generated only once. After it is saved, later launches keep
            // the same value.
            if (Config.Instance.InstallationId == Guid.Empty)
            {
                Config.Instance.InstallationId = Guid.NewGuid();
                Config.Instance.Save();
            }

            // Product activation is started asynchronously and not awaited, only in silent mode.
            if (Args.SilentMode)
            {
                ProductTools.AddProductActivationAsync();
            }

            //SilentMode - test logger after logger initialization
            if (Args.SilentModeInDevelopment)
                TestLogger();

		    // Restores the last applied branding before any window reads captions.
		    Global.RebrandingHolder.ApplyLastRebranding();

            // Builds that disable automatic login override whatever the saved configuration says.
            // This value is read later by ShowLogin.
            if (!BuildSettings.ShowLogInAutomatically)
                Config.Instance.AutoLogin = false;
		  
            SysLog.Debug("Init core app complete.");
		}

        /// <summary>
        /// Diagnostic helper for silent development runs. It writes one entry at each of five
        /// levels and then throws from a separate thread.
        /// </summary>
        private static void TestLogger()
        {
            SysLog.Debug("SilentModeInDevelopment - test logger components.");

            var log = Context.I.LogManager.GetLog("TestLogger");

            // The thread logs at every level and then throws an VALSAFENException away from the UI
            // thread, so unhandled-exception handling is exercised as well.
            ThreadStart threadStart = new ThreadStart(() =>
                {
                    // Each entry carries the current timestamp as its format argument.
                    log.Debug("Debug {0}", DateTime.Now);
                    log.Error("Error {0}", DateTime.Now);
                    log.Warn("Warn {0}", DateTime.Now);
                    log.Fatal("Fatal {0}", DateTime.Now);
                    log.Info("Info {0}", DateTime.Now);
                    throw new VALSAFENException(String.Format("Test exception {0}", DateTime.Now));
                });

            // The thread is not joined, so the "done" message below may be logged before the
            // thread's entries.
            Thread thread = new Thread(threadStart);
            thread.Start();

            SysLog.Debug("SilentModeInDevelopment - test logger done.");
        }
        /// <summary>
        /// Handler attached in CommonAppInitialization for the WPF application's SessionEnding
        /// event.
        /// </summary>
        private void Current_SessionEnding(object sender, System.EventArgs e)
        {
            WizardRunner?.ForceClose();
        }

        #endregion Startup Wizard Methods

        #endregion

        #region Authorization Methods

        /// <summary>
        /// Every WPF screen goes through here, so its Closed event always routes back to OnClosed.
        /// The optional postShow callback runs before Show, while the window is still hidden.
        /// </summary>
        private void Start(Window window, Action<Window> postShow)
        {
            //Start new instance with correct dialog window of wizard.
            IFrmWizardHomePage page = window as IFrmWizardHomePage;
            // Only windows that implement the home page interface replace the stored page. Login
            // windows leave it unchanged.
            if (page != null)
            {
                _SetFrmWizardHomePage(page);
            }

            window.Closed += OnClosed;
            if (postShow != null)
                postShow(window);

            window.Show();
        }

        /// <summary>
        /// WinForms counterpart of the overload above. It has no post-show hook and does not touch
        /// the stored home page.
        /// </summary>
        private void Start(Form form)
        {
            form.Closed += OnClosed;
            form.Show();
        }

        // All of the start methods delegate to this one when the form closes
        private void OnClosed(object sender, System.EventArgs e)
        {
            //Start new instance with correct dialog box.
            var currentFrEx = sender as Form;
            // Each screen is unsubscribed once it has closed, so the handler is not left attached
            // to a closed screen.
            if (currentFrEx != null)
                currentFrEx.Closed -= OnClosed;
            var currentWpf = sender as Window;
            if (currentWpf != null)
                currentWpf.Closed -= OnClosed;

            // At most one of these casts succeeds for the classic and home page types. A true
            // result from a Next… helper means a follow-up screen is already open.
            FrmClassicView currentForm = sender as FrmClassicView;
            var currentWpfWizard = sender as IFrmWizardHomePage;

            // For example, a home page closed with Recreate set: NextFormAfterWizardHomePage opens
            // a fresh page and returns true, and nothing below runs.
            if ((currentForm != null && NextFormAfterFrmClassicView(currentForm)) ||
                (currentWpfWizard != null && NextFormAfterWizardHomePage(currentWpfWizard)))
                return;

            // A login window that finished signing in leads to Authorization.
            if (currentWpf is Login currentLoginForm && currentLoginForm.LoggedIn)
            {
                // Returns early when the account has no easy backup and the wizard runner is
                // already initialized.
                if (!WizardRunner.AccountContext.Account.IsEasyBackupAvailable && WizardRunner.IsInitialized)
                    return;

                Authorization(WizardRunner.AccountContext.Account);
            }
            else
            {
                // Any other close ends the application. If it follows a logout, auto-login is
                // disabled first so the next start shows the login window.
                if (fIsLogoutCurrentForm)
                {
                    Config.Instance.AutoLogin = false;
                    Config.Instance.Save();
                }
                
                System.Windows.Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Checks the page's flags in a fixed priority: classic view, then logout, then recreate.
        /// It returns false when none is set, so OnClosed can continue.
        /// </summary>
        private bool NextFormAfterWizardHomePage(IFrmWizardHomePage source)
        {
            // Saved for every home page close, including ones that return false here.
            fIsLogoutCurrentForm = source.IsLogout;

            if (source.GoToClassicView)
            {
                Start(GetClassicView());
                return true;
            }

            if (source.IsLogout)
            {
                DoLogout();
                return true;
            }

            // Recreate is set by ShowOptions after a language change. A new page is built and
            // shown.
            if (source.Recreate)
            {
                _SetFrmWizardHomePage(GetWizard());
                Start(FrmWizardHomePage as Window, null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the global account and reapplies branding before a new login form, and with it a
        /// new account context, is created.
        /// </summary>
        private void DoLogout()
        {
            Global.Account = null;
            Global.RebrandingHolder.ApplyLastRebranding();
            Start(GetLoginForm(), null);
        }

        /// <summary>
        /// Detects if next form should be shown or not
        /// </summary>
        /// <param name="account"></param>
        /// <returns>Returns false if error occurred. in this case should be performed app closing</returns>
        private bool Authorization(Account account)
        {
            // A null account is the only case that returns false.
            if (account == null)
                return false;

            // The scheduled update-notifier task is created only for users in the administrators
            // group. Failures are logged and do not stop sign-in.
            if (WindowsUserContext.AmIInAdminGroup())
                CreateTaskForSettingsUpdateNotifier();

            // The ShowWizard setting chooses between the classic WinForms view and the home page
            // returned by GetWizard.
            object picked = !Config.Instance.ShowWizard ? (object)GetClassicView() : GetWizard();
            // A Form result is shown directly. Anything else is treated as a wizard home page.
            if (picked is Form wfForm)
                Start(wfForm);
            else
                FormsShowWizard(account, picked);

            // GetWizard copies LocalBackupFilePath into the page it creates. Clearing it here
            // means only the first page after sign-in receives the file.
            Args.LocalBackupFilePath = string.Empty;
            return true;
        }
        /// <summary>
        /// Stores the page as current and queues any first-run or passphrase prompt the account
        /// needs. If the page is a WPF window, it is then shown through Start.
        /// </summary>
        private void FormsShowWizard(Account account, object picked)
        {
            var window = picked as Window;

            // Throws InvalidCastException if picked does not implement the home page interface.
            _frmWizardHomePage = (IFrmWizardHomePage)picked;

            if (account.IsEasyBackupAvailable)
            {
                // First launch with no easy backup yet opens the welcome page. An Ultrasafe
                // account with no stored passphrase opens the passphrase-setting wizard, and then
                // the home page.
                if (account.IsFirstAppLaunch && account.EasyBackupState == EasyBackupState.Absent)
                    _frmWizardHomePage.GoToWelcomePage(mode =>
                    {
                    });
                else if (account.SecurityType == SecurityType.Ultrasafe &&
                    account.PassPhraseEncrypted.IsNullOrEmpty())
                    ShowStartupWizard(StartupModes.NewPassphraseSetting,
                        success => _frmWizardHomePage.GoToHomePage());
            }
            else
            {
                // Accounts without easy backup go through the older passphrase or account-type
                // prompts instead.
                PromptForAccountType();
            }

            if (window != null)
                Start(window, null);
        }

        /// <summary>
        /// Logout takes priority over RunWizards. Returns false when neither is set, so the close
        /// falls through to OnClosed's remaining checks.
        /// </summary>
        private bool NextFormAfterFrmClassicView(FrmClassicView source)
        {
            if (source.IsLogout)
            {
                DoLogout();
                return true;
            }

            if (source.RunWizards)
            {
                IFrmWizardHomePage frmWizard = GetWizard();
                // The wizard page may be a WinForms form or a WPF window, and each kind is started
                // through the matching overload.
                if (frmWizard is Form frmEx)
                    Start(frmEx);
                else if (frmWizard is Window wpfForm)
                    Start(wpfForm, null);

                return true;
            }

            return false;
        }

        #endregion

        #region Organize frms, creating instances
        /// <summary>
        /// Every call creates a new account context in the wizard runner and binds a new
        /// LoginViewModel to it. Earlier login state is therefore not reused.
        /// </summary>
        private Window GetLoginForm()
        {
            WizardRunner.CreateAccountContext();

            Window form = new Login
                              {
                                  Icon = ImageResource.ApplicationIcon,
                                  DataContext = new LoginViewModel(WizardRunner.AccountContext),
                              };
            return form;
        }
        private Form GetClassicView()
        {
            // Rebrandable builds use the branded caption. Other builds use the build's own caption
            // for the signed-in account.
            var caption = Global.BuildLoader.Build.IsRebrandable
                              ? Global.RebrandingHolder.ApplicationCaptionBranded
                              : Global.BuildLoader.Build.WizardHomeAppCaption(Global.Account);
            var form = new FrmClassicView(Global.Account)
            {
                Icon = ImageResource.ApplicationIcon,
                Text = caption
            };

            return form;
        }
        /// <summary>
        /// First tries to launch ValleLinWizard.exe from the application folder. Any launch failure
        /// is only logged, and the in-process home page is built regardless.
        /// </summary>
        private IFrmWizardHomePage GetWizard()
        {
            try
            {
                Process wizardProcess = new Process();

                wizardProcess.StartInfo.FileName = Path.Combine(ApplicationSettings.ApplicationFolder, "ValleLinWizard.exe");
                
                wizardProcess.Start();

                SysLog.Info($"Launched new instance of wizard from path {wizardProcess.StartInfo.FileName}");
            }
            catch (Exception e)
            {
                SysLog.Error(e);
            }

            // Example: caption "Backup", login "ann" and environment "Test" give "Backup - ann
            // (Test)". With an empty environment name the null part interpolates as nothing,
            // giving "Backup - ann".
            var titleText = $"{Global.BuildLoader.Build.WizardHomeAppCaption(Global.Account)}" +
                             $" - {Global.Account.Login}" +
                             $"{(ApplicationSettings.EnvironmentName.IsNullOrEmpty() ? null : $" ({ApplicationSettings.EnvironmentName})")}";

            // The home page receives the agent service client passed to the constructor.
            var frmWizardHomePage = Global.BuildLoader.BuildUi().GetHomePage(_agentServiceClient);

            // Per-launch arguments are copied onto the page. Authorization clears
            // LocalBackupFilePath afterwards.
            frmWizardHomePage.LocalBackupFile = Args.LocalBackupFilePath;
            frmWizardHomePage.Icon = ImageResource.ApplicationIcon;
            frmWizardHomePage.Text = titleText;
            frmWizardHomePage.ForceShowExchange = Args.ForceShowExchange;

            return frmWizardHomePage;
        }

        private void CreateTaskForSettingsUpdateNotifier()
        {
            try
            {
                // Registers the update-notifier task under the current scheduled-task principal.
                // Errors are logged only.
                BackupScheduler.CreateTaskForUpdateNotifier(ScheduledTaskIdentity.Current().PrincipalName, false);
            }
            catch (Exception e)
            {
                SysLog.Error(e, "CreateTaskForSettingsUpdateNotifier");
            }
        }

        /// <summary>
        /// Shows setup wizard that is available in wizard window
        /// </summary>
        /// <param name="mode">What kind of setup wizard (password, choice, quick backup).</param>
        /// <param name="completedAction">Action that is invoked upon completion. Argument of the action indicates whether wizard was completed sucessfully.</param>
        public void ShowStartupWizard(StartupModes mode, Action<bool> completedAction = null)
        {
            var _completedAction = completedAction;
            // When the runner has no view for this mode, the callback is told the wizard succeeded
            // and nothing is shown.
            if (!WizardRunner.TryToGetWizardView(mode, out IWizardView view))
            {
                _completedAction?.Invoke(true);
                return;
            }

            // In integrated mode the form is embedded in the home page instead of replacing it on
            // screen.
            if (ApplicationSettings.IntegrateWinFormsToHomePage)
            {
                // A null completion value is reported as false.
                if (_completedAction != null)
                    view.Completed += value => _completedAction(value ?? false);

                // Throws InvalidCastException if the view is not a Form.
                FrmWizardHomePage.SetWindowsFormsContent((Form)view);

                return;
            }

            // In the standalone path the home page is hidden while the form is open. On completion
            // it returns to the home view and becomes visible again before the caller's callback
            // runs.
            view.Completed += value =>
            {
                _frmWizardHomePage.GoToHomePage();

                ((Window)_frmWizardHomePage).Visibility = Visibility.Visible;

                _completedAction?.Invoke(value ?? false);
            };

            ((Window)_frmWizardHomePage).Visibility = Visibility.Hidden;
            ((Form)view).Show();
        }
        #endregion

        #region Organize frms

        /// <summary>
        /// Ultrasafe accounts without a passphrase are asked for one. Other accounts are offered a
        /// type change only if they have not been asked before, the build allows it, and the
        /// account has no easy backup and does not sign in by SSO.
        /// </summary>
        private void PromptForAccountType()
        {
            Account account = Global.Account;
            if (account.SecurityType == SecurityType.Ultrasafe)
            {
                if (string.IsNullOrEmpty(account.PassPhraseEncrypted))
                {
                    PromptForPassPhrase(account);
                }
            }
            else if (!account.AlreadyAskedToChangeAccount &&
                     !BuildSettings.HideChangeAccountType &&
                     !account.IsEasyBackupAvailable &&
                     !account.Credentials.IsBySso)
            {
                PromptForChangeType(account);
            }
        }

        /// <summary>
        /// The prompt loop is queued as a task on the current synchronization context's scheduler,
        /// so the dialogs run on that context and not on a pool thread.
        /// </summary>
        private void PromptForPassPhrase(Account account)
        {
	        Task task = Task.Factory.StartNew(() =>
	                                      	{
                                                LocalizationManager.SetAppCultureToCurrentThread();

	                                      		// Repeats until a passphrase has been stored, or
	                                      		// until the dialog is closed without OK.
	                                      		while (string.IsNullOrEmpty(account.PassPhraseEncrypted))
	                                          		{
	                                          			using (FrmUltrasafeMaxPassPhrase ultrasafeMax = new FrmUltrasafeMaxPassPhrase
	                                          			                                         	{
	                                          			                                         		Icon = ImageResource.ApplicationIcon,
	                                          			                                         		StartPosition = FormStartPosition.CenterParent
	                                          			                                         	})
	                                          			{
	                                          				// On OK the entered phrase is protected and verified
	                                          				// before it is stored on the account and saved.
	                                          				if (ultrasafeMax.ShowDialog() == DialogResult.OK)
	                                          				{
	                                          					String encryptedPassPhrase = ProtectString.Protect(ultrasafeMax.PassPhrase);
	                                          					try
	                                          					{
	                                          					    account.VerifyPassPhrase(encryptedPassPhrase);
	                                          						account.PassPhraseEncrypted = encryptedPassPhrase;
	                                          						Global.AccountRepository.Save(account);
	                                          						break;
	                                          					}
	                                          				    catch (Exception exception)
	                                          				    {
	                                          				        // A failed verification or save shows every
	                                          				        // exception message and re-shows the dialog.
	                                          				        ElriVia.Show(null, exception.AllMessages(), ElriViaButtons.OK,
	                                          				                           MessageBoxIcon.Error);
	                                          				        continue;
	                                          				    }
	                                          				}
	                                          			}

	                                          			// Reached when the dialog ends with anything other
	                                          			// than OK: the prompt is abandoned without storing a
	                                          			// passphrase.
	                                          			break;
	                                          		}
	                                      	},
	                                  CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Checks on a pool thread whether the account already has backed-up files, then continues
        /// on the captured synchronization context to show the dialog.
        /// </summary>
        private void PromptForChangeType(Account account)
        {
            Task<bool> task = Task.Factory.StartNew(()
                                                    => account.BackupServer.HasBackedUpFiles(CancellationToken.None));
            task.ContinueWith(
                cont =>
                    {
                        // A faulted check ends the continuation without showing anything.
                        if (cont.Exception != null) return;
                        // The type-change dialog is offered only when the server reports no
                        // backed-up files.
                        if (!cont.Result)
                        {
                            LocalizationManager.SetAppCultureToCurrentThread();

                            using (FrmChangeAccountTypeDialog dialog = new FrmChangeAccountTypeDialog(account.SecurityType))
                            {
                                dialog.Icon = ImageResource.ApplicationIcon;
                                dialog.StartPosition = FormStartPosition.CenterParent;
                                if (dialog.ShowDialog() == DialogResult.OK)
                                {
                                    string passPhrase = dialog.PassPhrase;
                                    try
                                    {
                                        // A VALSAFENException shows its own message. Any other
                                        // failure shows a generic localized error.
                                        account.ChangeAccountType(dialog.NewSecurityType, passPhrase);
                                        Global.AccountRepository.Save(account);
                                    }
                                    catch (VALSAFENException e)
                                    {
                                        ElriVia.Show(null, e.Message, ElriViaButtons.OK, MessageBoxIcon.Error);
                                    }
                                    catch
                                    {
                                        ElriVia.Show(null,
                                                           Resources.GenericHomePageView_PromptForAccountType_Account_type_changing_caused_an_error_,
                                                           ElriViaButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                            }
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                    
            // Set synchronously when the prompt is queued, before the check finishes, whether or
            // not the dialog is later shown or accepted.
            account.AlreadyAskedToChangeAccount = true;
        }
        #endregion

        #region Settings's wizards
        /// <summary>
        /// Shows the options form embedded in the home page or as a modal dialog. In both cases a
        /// language change closes the page with Recreate set, and OnClosed then builds a fresh
        /// page.
        /// </summary>
        public void ShowOptions()
        {
            if (ApplicationSettings.IntegrateOptionsToHomePage)
            {
                FrmOptions frmOptions = new FrmOptions(AgentServiceClient.Instance);
                // In embedded mode the language check has to wait for the form's Closed event,
                // because SetWindowsFormsContent does not block.
                frmOptions.Closed += (sender, args) =>
                    {
                        // Check if we changed the language settings
                        if (frmOptions.LanguageChanged)
                        {
                            FrmWizardHomePage.Recreate = true;
                            FrmWizardHomePage.Close();
                        }
                    };
                FrmWizardHomePage.SetWindowsFormsContent(frmOptions);
            }
            else
            {
                // Modal mode: ShowDialog blocks, so the language check runs right after the dialog
                // closes, and the form is disposed afterwards.
                var frmOptions = new FrmOptions(AgentServiceClient.Instance);
                frmOptions.Icon = ImageResource.ApplicationIcon;
                using (frmOptions)
                {
                    frmOptions.ShowDialog();

                    // Check if we changed the language settings
                    if (frmOptions.LanguageChanged)
                    {
                        FrmWizardHomePage.Recreate = true;
                        FrmWizardHomePage.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the presenter's view either embedded in the home page or as a modal dialog over
        /// it. In both paths the view and the presenter are disposed when done.
        /// </summary>
        public void OpenSetupWizard(Wizard wizard, bool isPassPhraseChanged)
        {
            // The cast on the following line throws if the presenter's view is not a Form.
            var presenter = Global.BuildLoader.BuildUi().PresenterLoader.GetPresenter(wizard, RedrawSuspendMode.UseWindowsLowLevelRedrawSuspend);
            Form view = (Form)presenter.GetView();

            // Embedding happens only when the passphrase changed and WinForms integration is
            // enabled.
            if (isPassPhraseChanged && ApplicationSettings.IntegrateWinFormsToHomePage)
            {
                // Embedded content does not block, so disposal is tied to the view's Closed event.
                view.Closed += (sndr, ea) =>
                {
                    view.Dispose();
                    ((IDisposable)presenter).Dispose();
                };

                FrmWizardHomePage.SetWindowsFormsContent(view);
            }
            else
            {
                try
                {
                    // The home page is hidden while the dialog is open, and the dialog takes its
                    // top-left position.
                    FrmWizardHomePage.Hide();
                    view.StartPosition = FormStartPosition.Manual;
                    // Left and Top are doubles truncated to int. For example, Left 120.7 becomes
                    // 120.
                    view.Location =
                        new System.Drawing.Point(
                            (int)(FrmWizardHomePage.Left),
                            (int)(FrmWizardHomePage.Top));
                    // Blocks until the wizard closes, and then the home page is shown again.
                    view.ShowDialog();
                    FrmWizardHomePage.Show();
                }
                finally
                {
                    // Disposal is in finally, so it also runs when showing the dialog throws.
                    view.Dispose();
                    ((IDisposable)presenter).Dispose();
                }
            }
        }
        #endregion Settings's wizards

        #endregion Methods
    }
}
