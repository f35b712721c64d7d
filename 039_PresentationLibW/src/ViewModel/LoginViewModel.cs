/*
 * Coordinates the login window around one account context: it owns the sign-in, sign-up, admin,
 * proxy, MFA, TOTP and SSO sub-view-models, and each Show method makes one of them visible and
 * hides the rest. Sub-view-models report work through ActionStarted, which disables navigation.
 * ActionCompleted re-enables navigation and then either reports an error, advances to a
 * second-factor step or closes the window as a success. The constructor picks the starting panel
 * from admin state and settings.
 */
namespace PresentationLibW.ViewModel
{
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using VALSAFEN.Client.Core;
    using VALSAFEN.Client.Core.Exceptions;
    using VALSAFEN.Client.Core.Localization;
    using VALSAFEN.Client.Core.Settings;
    using VALSAFEN.Contracts.Pelnotia.UserAccount;
    using DorbeVex.Client.Library.Wizards;
    using DorbeVex.ObraLio.Contracts;
    using System;

    public class LoginViewModel : NotificationObject
    {
      /// <summary>
      /// Held as the interface and exposed through ProxySettingsViewModel; its completion only
      /// re-enables navigation and never reaches ActionCompleted.
      /// </summary>
      private readonly IProxySettingsViewModel _proxySettingsViewModel;
      private readonly IAccountContext _context;
      /// <summary>
      /// Remembers whether the admin panel was the last login panel shown, so LogOut can return to
      /// it; ShowAdminLogin sets it and only ShowSignIn clears it.
      /// </summary>
      private bool _adminLoginIsShowed;
      private bool _navButtonsEnabled = true;

      /// <summary>
      /// All sub-view-models share the same context. Start events route to ActionStarted, and
      /// completions of all but the proxy panel route to ActionCompleted, so errors and
      /// second-factor steps are handled in one place.
      /// </summary>
      public LoginViewModel(IAccountContext context)
      {
        SignInViewModel = new SignInViewModel(context);
        SignUpViewModel = new SignUpViewModel(context);
        this._proxySettingsViewModel = new ProxySettingsViewModel();
        AdminLoginViewModel = new AdminLoginViewModel(context);
        SignInViewModel.ActionStarted += new EventHandler(ActionStarted);
        SignUpViewModel.ActionStarted += new EventHandler(ActionStarted);
        AdminLoginViewModel.ActionStarted += new EventHandler(ActionStarted);
        this._proxySettingsViewModel.ActionStarted += new EventHandler(ActionStarted);
        SignInViewModel.ActionCompleted += new ActionCompletedHandler(ActionCompleted);
        SignUpViewModel.ActionCompleted += new ActionCompletedHandler(ActionCompleted);
        AdminLoginViewModel.ActionCompleted += new ActionCompletedHandler(ActionCompleted);
        this._proxySettingsViewModel.ActionCompleted += d => this.NavButtonsEnabled = true;
        MfaAuthViewModel = new MfaAuthViewModel(context);
        MfaAuthViewModel.ActionCompleted += new ActionCompletedHandler(ActionCompleted);
        TotpAuthViewModel = new TotpAuthViewModel(context);
        TotpAuthViewModel.ActionCompleted += new ActionCompletedHandler(ActionCompleted);
        // A logout from the TOTP step goes through LogOut, so passwords are cleared and the
        // sign-in or admin panel returns before the context logs out.
        TotpAuthViewModel.LogOut += (d,  e) => this.LogOut();
        this.SsoViewModel = new SsoAuthViewModel(context);
        this.SsoViewModel.ActionCompleted += new ActionCompletedHandler(ActionCompleted);
        // An admin session shows only the admin panel. Otherwise sign-up comes first only when no
        // username is prefilled and both trial creation and first-run sign-up are enabled; for
        // example, an empty username with both flags true shows sign-up and hides sign-in.
        if (Global.LoggedInAsAdmin 
            || context.IsAdmin)
        {
          AdminLoginViewModel.IsVisible = true;
          SignUpViewModel.IsVisible = false;
          SignInViewModel.IsVisible = false;
        }
        else
        {
          SignUpViewModel.IsVisible = string.IsNullOrEmpty(SignInViewModel.Username) && ApplicationSettings.TrialAccountCreation && BuildSettings.FirstRunSignUp;
          SignInViewModel.IsVisible = !SignUpViewModel.IsVisible;
        }
        // Runs after the panel choice above, so proposing SSO first overrides whichever panel was
        // picked.
        if (Config.Instance.ProposeSsoFirst)
          ShowSso();
        this._context = context;
      }

      /// <summary>
      /// Each event starts with an empty handler so it can be raised without a null check even when
      /// nothing has subscribed.
      /// </summary>
      public event LoginViewModel.FormCloseEventHandler RequestClose = (d => {});

      public event LoginViewModel.ShowErrorEventHandler ShowError = (d => {});

      public event LoginViewModel.ShowExpiredEventHandler ShowExpired = (d => {});

      /// <summary>
      /// An expired account hands its credentials to ShowExpired, and any other exception becomes a
      /// localized message. On success, the window moves to the MFA or TOTP step named by the
      /// context's auth state, or otherwise closes with success.
      /// </summary>
      private void ActionCompleted(Exception ex)
      {
        if (ex != null)
        {
          if (ex is AuthException ae && ae.AccountStatus == UserAccountStatus.AccountExpired)
          {
            ShowExpired(ae.Credentials);
          }
          else
          {
            // Applies the application culture to the thread running this handler before the
            // message text is built.
            LocalizationManager.SetAppCultureToCurrentThread();
            ShowError(ExceptionParser.GetAuthErrorMessage(ex));
          }
        }
        else
        {
          switch (_context.AuthState)
          {
            case AccountAuthState.Mfa:
              this.ShowMfaRequestPin();
              break;
            case AccountAuthState.Totp:
              ShowTotp();
              break;
            default:
              RequestClose(true);
              break;
          }
        }
        // Re-enabled on every path, undoing the disable from ActionStarted.
        NavButtonsEnabled = true;
      }

      private void ActionStarted(object sender, EventArgs eventArgs) => NavButtonsEnabled = false;

      public bool NavButtonsEnabled
      {
        get => this._navButtonsEnabled;
        set
        {
          // Returning on an equal value avoids redundant change notifications.
          if (this._navButtonsEnabled == value)
            return;
          this._navButtonsEnabled = value;
          this.OnPropertyChanged(() => this.NavButtonsEnabled);
        }
      }

      /// <summary>
      /// Computed, so it raises no notification itself; most Show methods raise it explicitly after
      /// changing panel visibility.
      /// </summary>
      public bool NavButtonsVisible => !this.MfaAuthViewModel.IsVisible && !this.TotpAuthViewModel.IsVisible;

      public ISignInViewModel SignInViewModel { get; }

      public ISignUpViewModel SignUpViewModel { get; }

      public IAdminLoginViewModel AdminLoginViewModel { get; }

      public IMfaAuthViewModel MfaAuthViewModel { get; }

      public ITotpAuthViewModel TotpAuthViewModel { get; }

      public ISsoViewModel SsoViewModel { get; }

      /// <summary>
      /// Each get builds a new command; this close reports failure, unlike the success close from
      /// ActionCompleted.
      /// </summary>
      public DelegateCommand CloseWindowCommand => new DelegateCommand(() => RequestClose(false));

      public DelegateCommand LogoutCommand => new DelegateCommand(new Action(LogOut));

      public DelegateCommand BackUpToSendPinCommand => new DelegateCommand(new Action(BackToShowMfaRequestPin));

      /// <summary>
      /// Appends the environment name in parentheses when one is set, and a null part interpolates
      /// as nothing. So a caption "App" with environment "Test" gives "App (Test)", and no
      /// environment gives just "App".
      /// </summary>
      public string WindowCaption => $"{Global.BuildLoader.Build.WizardHomeAppCaption(Global.Account)}{(ApplicationSettings.EnvironmentName.IsNullOrEmpty() ? null : $" ({ApplicationSettings.EnvironmentName})")}";

      public bool IsLoginAsAdminButtonVisible => BuildSettings.LoginAsAdminAllowed;

      public bool IsSignUpButtonVisible => SignUpViewModel.IsAvailable;

      public bool IsLoginAutomaticallyVisible => BuildSettings.ShowLogInAutomatically;

      public DelegateCommand OpenSignUp => new DelegateCommand(new Action(ShowSignUp));

      public DelegateCommand OpenSso => new DelegateCommand(new Action(ShowSso));

      public DelegateCommand OpenSignIn => new DelegateCommand(new Action(ShowSignIn));

      public IProxySettingsViewModel ProxySettingsViewModel => this._proxySettingsViewModel;

      public DelegateCommand OpenProxySettings => new DelegateCommand(new Action(ShowProxySettings));

      public DelegateCommand OpenAdminLogin => new DelegateCommand(new Action(ShowAdminLogin));

      /// <summary>
      /// Marks the admin panel as the one LogOut returns to.
      /// </summary>
      private void ShowAdminLogin()
      {
        AdminLoginViewModel.IsVisible = true;
        this.ProxySettingsViewModel.IsVisible = false;
        SignInViewModel.IsVisible = false;
        SignUpViewModel.IsVisible = false;
        MfaAuthViewModel.IsVisible = false;
        TotpAuthViewModel.IsVisible = false;
        this.SsoViewModel.IsVisible = false;
        this._adminLoginIsShowed = true;
        this.OnPropertyChanged(() => this.IsSignUpButtonVisible);
        this.OnPropertyChanged(() => this.NavButtonsVisible);
      }

      private void ShowProxySettings()
      {
        this.ProxySettingsViewModel.IsVisible = true;
        SignInViewModel.IsVisible = false;
        SignUpViewModel.IsVisible = false;
        AdminLoginViewModel.IsVisible = false;
        MfaAuthViewModel.IsVisible = false;
        TotpAuthViewModel.IsVisible = false;
        this.SsoViewModel.IsVisible = false;
      }

      private void ShowSignIn()
      {
        SignInViewModel.IsVisible = true;
        SignUpViewModel.IsVisible = false;
        this.ProxySettingsViewModel.IsVisible = false;
        AdminLoginViewModel.IsVisible = false;
        MfaAuthViewModel.IsVisible = false;
        TotpAuthViewModel.IsVisible = false;
        this._adminLoginIsShowed = false;
        this.SsoViewModel.IsVisible = false;
        this.OnPropertyChanged(() => this.NavButtonsVisible);
      }

      private void ShowSignUp()
      {
        SignUpViewModel.IsVisible = true;
        SignInViewModel.IsVisible = false;
        this.ProxySettingsViewModel.IsVisible = false;
        AdminLoginViewModel.IsVisible = false;
        MfaAuthViewModel.IsVisible = false;
        TotpAuthViewModel.IsVisible = false;
        this.SsoViewModel.IsVisible = false;
        this.OnPropertyChanged(() => this.NavButtonsVisible);
      }

      /// <summary>
      /// The PIN is reset each time the TOTP step appears, so every visit starts from a reset PIN.
      /// </summary>
      private void ShowTotp()
      {
        TotpAuthViewModel.IsVisible = true;
        TotpAuthViewModel.ResetPin();
        MfaAuthViewModel.IsVisible = false;
        SignUpViewModel.IsVisible = false;
        SignInViewModel.IsVisible = false;
        this.ProxySettingsViewModel.IsVisible = false;
        AdminLoginViewModel.IsVisible = false;
        this.SsoViewModel.IsVisible = false;
        this.OnPropertyChanged(() => this.NavButtonsVisible);
      }

      private void ShowSso()
      {
        this.SsoViewModel.IsVisible = true;
        TotpAuthViewModel.IsVisible = false;
        MfaAuthViewModel.IsVisible = false;
        SignUpViewModel.IsVisible = false;
        SignInViewModel.IsVisible = false;
        this.ProxySettingsViewModel.IsVisible = false;
        AdminLoginViewModel.IsVisible = false;
        this.OnPropertyChanged(() => this.NavButtonsVisible);
      }

      private void ShowMfaRequestPin()
      {
        MfaAuthViewModel.IsVisible = true;
        TotpAuthViewModel.IsVisible = false;
        SignUpViewModel.IsVisible = false;
        SignInViewModel.IsVisible = false;
        this.ProxySettingsViewModel.IsVisible = false;
        AdminLoginViewModel.IsVisible = false;
        this.SsoViewModel.IsVisible = false;
        this.OnPropertyChanged(() => this.NavButtonsVisible);
      }

      /// <summary>
      /// Unlike ShowMfaRequestPin, this also switches the MFA panel from PIN entry back to
      /// requesting a PIN.
      /// </summary>
      private void BackToShowMfaRequestPin()
      {
        MfaAuthViewModel.IsVisible = true;
        TotpAuthViewModel.IsVisible = false;
        MfaAuthViewModel.IsEnterPinMode = false;
        MfaAuthViewModel.IsRequestPinMode = true;
        SignUpViewModel.IsVisible = false;
        SignInViewModel.IsVisible = false;
        this.ProxySettingsViewModel.IsVisible = false;
        AdminLoginViewModel.IsVisible = false;
        this.SsoViewModel.IsVisible = false;
        this.OnPropertyChanged(() => this.NavButtonsVisible);
      }

      /// <summary>
      /// Passwords are cleared and the panel restored before the context logs out. The panel is
      /// admin or sign-in, depending on which of ShowAdminLogin or ShowSignIn ran last.
      /// </summary>
      private void LogOut()
      {
        NavButtonsEnabled = true;
        SignInViewModel.Password = null;
        AdminLoginViewModel.AdminPassword = null;
        if (_adminLoginIsShowed)
          ShowAdminLogin();
        else
          ShowSignIn();
        _context.Logout();
      }

      /// <summary>
      /// Raised with true after a successful login and with false from the close command.
      /// </summary>
      public delegate void FormCloseEventHandler(bool success);

      public delegate void ShowErrorEventHandler(string message);
      public delegate void ShowExpiredEventHandler(Credentials credentials);
    }
}
