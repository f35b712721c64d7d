/*
 * Drives a single sign-on login screen. The user enters a username, and SignInCommand starts
 * authentication on a background task while Mode moves from Request through WaitingForLogin to
 * SigningIn. On success the account context is signed in, the username is saved to Config as the
 * last and a known login, and ActionCompleted is raised on the UI dispatcher with null. A shared
 * CancellationTokenSource lets CancelSignInCommand stop the wait. A cancel or a failure drops that
 * source and resets Mode to Request, but only a failure raises ActionCompleted, carrying the
 * exception. The indexer supplies the Username validation text that SignInCommand checks before it
 * can run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Operations;
using PresentationLibW.Properties;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Exceptions;
using static VALSAFEN.Client.Core.Global;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Wizards;
using VALSAFEN.UI.Shared;

namespace PresentationLibW.ViewModel
{
    public class SsoAuthViewModel : LogInViewModelBase, ISsoViewModel
    {
        /// <summary>
        /// Request waits for input, WaitingForLogin covers the external authentication, and
        /// SigningIn covers applying the returned credentials.
        /// </summary>
        public enum Modes { Request, WaitingForLogin, SigningIn }
        private readonly IAccountContext _context;
        private string _header;
        private bool _isVisible;
        private Modes _mode;
        private string _username;
        /// <summary>
        /// A new source is created for each sign-in attempt and is set to null after a cancel or a
        /// failure; CancelSignIn and the background task share it.
        /// </summary>
        private CancellationTokenSource _cancellation;

        public FormattedTextBlockInlines.IFormattedTextBlockInline[] InfoInlines { get; set; }

        public SsoAuthViewModel(IAccountContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            Header = Resources.SsoAuthViewModel_Auth;
            InfoInlines = new FormattedTextBlockInlines.IFormattedTextBlockInline[]
            {
                new FormattedTextBlockInlines.FormattedTextBlockRun(Resources.WaitingForSsoLoginDescriptionText)
            };
            // Set to last login
            _username = Config.Instance.LastLogin;
        }

        public string Header
        {
            get => _header;
            set
            {
                if (_header != value)
                {
                    _header = value;
                    OnPropertyChanged(nameof(Header));
                }
            }
        }

        public override string Username
        {
            get => _username;
            set
            {
                if (value == _username)
                    return;
                _username = value;
                OnPropertyChanged(nameof(Username));
            }
        }
        /// <summary>
        /// Enabled only when the indexer reports no Username error, Username is non-empty and Mode
        /// is Request; the attribute lists the properties that this check reads.
        /// </summary>
        [ManagedCommand(nameof(Mode), nameof(Username))]
        public ICommand SignInCommand => CommandManager.Get(SignIn, () => this[nameof(Username)] == null && !string.IsNullOrEmpty(Username) && Mode == Modes.Request);

        public Modes Mode
        {
            get => _mode;
            set
            {
                if (value == _mode)
                    return;
                _mode = value;
                OnPropertyChanged(nameof(Mode));
            }
        }

        /// <summary>
        /// For a null Username it returns no error, so SignInCommand's non-empty check blocks
        /// sign-in instead; it returns a hint when IsUsername rejects the value, and null for every
        /// other column.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(Username))
                {
                    if (Username == null)
                        return null;
                    if (!Username.IsUsername())
                        return DorbeVex.Client.Library.Properties.Resources.SignInStepPresenter_SignInLoginValidationHint_Login_email_must_have_length_from_5_to_50_and_may_contain_alphabets__integers_or_;
                }

                return null;
            }
        }

        public string Error => null;

        public event EventHandler ActionStarted;
        public event ActionCompletedHandler ActionCompleted;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }

        /// <summary>
        /// Enabled only while waiting for the external login and before a cancel was requested; the
        /// != true comparison treats a null token source as not cancelled.
        /// </summary>
        [ManagedCommand(nameof(Mode))]
        public ICommand CancelSignInCommand => CommandManager.Get(CancelSignIn, () => Mode == Modes.WaitingForLogin && _cancellation?.IsCancellationRequested != true);

        /// <summary>
        /// Does nothing outside WaitingForLogin. After cancelling, it asks the command to recheck
        /// its can-execute state, which now fails; the cast gives null and skips that step if the
        /// command is not a Prism DelegateCommand.
        /// </summary>
        private void CancelSignIn()
        {
            if (Mode != Modes.WaitingForLogin)
                return;

            _cancellation?.Cancel();
            (CancelSignInCommand as Microsoft.Practices.Prism.Commands.DelegateCommand)?.RaiseCanExecuteChanged();
        }

        protected void OnActionStarted()
        {
            ActionStarted?.Invoke(this, EventArgs.Empty);
        }

        protected void OnActionCompleted(Exception ex)
        {
            ActionCompleted?.Invoke(ex);
        }

        protected virtual ISingleSignOnAuthenticator GetAuthenticator()
        {
            return new SingleSignOnAuthenticator();
        }

        protected virtual IAuth GetAuthService()
        {
            return AuthServiceFactory.Create();
        }

        /// <summary>
        /// Creates a fresh token source, then runs the whole flow on a thread-pool task that is not
        /// awaited, so the command returns at once; outcomes reach listeners only through Mode
        /// changes and ActionCompleted.
        /// </summary>
        private void SignIn()
        {
            var ssoAuth = GetAuthenticator();
            _cancellation = new CancellationTokenSource();

            _ = Task.Run(async () =>
            {
                using var op = this.Operation(0L, nameof(SignIn));
                try
                {
                    Mode = Modes.WaitingForLogin;
                    var cred = await ssoAuth.Authenticate(Username, GetAuthService(), _cancellation.Token)
                        .ConfigureAwait(false);
                    // Stops the flow when a cancel arrives after Authenticate has already
                    // returned, so the credentials are not applied.
                    _cancellation.Token.ThrowIfCancellationRequested();
                    Mode = Modes.SigningIn;

                    _context.SignIn(cred);
                    Config.Instance.LastLogin = Username;
                    // Guards the list of saved logins against duplicate entries.
                    if (!Config.Instance.Logins.Contains(Username))
                        Config.Instance.Logins.Add(Username);
                    Config.Instance.AutoLogin = false;
                    Config.Instance.ProposeSsoFirst = true;
                    Config.Instance.Save();

                    // Raised on the UI thread; if there is no current WPF Application, it is not
                    // raised at all.
                    System.Windows.Application.Current?.Dispatcher.Invoke(() =>
                    {
                        OnActionCompleted(null);
                    });
                }
                catch (OperationCanceledException ex)
                {
                    // A cancellation is only logged before returning to Request; no
                    // ActionCompleted is raised for it.
                    op.Info(ex, "Operation was cancelled");
                    _cancellation = null;
                    Mode = Modes.Request;
                }
                catch (Exception ex)
                {
                    op.Error(ex);
                    // The failure is reported with its exception before the token source is
                    // dropped and Mode returns to Request.
                    System.Windows.Application.Current?.Dispatcher.Invoke(() =>
                    {
                        OnActionCompleted(ex);
                    });

                    _cancellation = null;
                    Mode = Modes.Request;
                }
            });
        }
    }
}
