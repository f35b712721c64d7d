/*
 * Runs a two-step device authorization: the user first asks for a one-time PIN, then types it to
 * sign in. Two flags hold the current step. Request mode is set at construction, and enter-PIN
 * mode is set once a PIN has been sent. The header and info text are rebuilt on each switch. Both
 * commands run through the base class's RunAction, and an expired PIN during sign-in loops back
 * into a fresh request.
 */
using Microsoft.Practices.Prism.Commands;
using Operations.Logger;
using PresentationLibW.ViewModel.FormattedTextBlockInlines;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Wizards;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PresentationLibW.ViewModel
{
    /// <summary>
    /// ViewModel for multifactor authentication view.
    /// </summary>
    public class MfaAuthViewModel : BaseAuthViewModel, IMfaAuthViewModel, ILoginModuleViewModel
    {
        private static readonly ILog Log = Context.I.LogManager.GetLog<MfaAuthViewModel>();

        private readonly IAccountContext _context;

        /// <summary>
        /// ExecuteRequestPin clears request mode and sets enter mode together, and login is enabled
        /// only while enter mode is set.
        /// </summary>
        private bool _isRequestPinMode;
        private bool _isEnterPinMode;

        /// <summary>
        /// Creates a <see cref="MfaAuthViewModel"/>.
        /// </summary>
        /// <param name="context">An <see cref="IAccountContext"/> instance.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="context"/> is null.</exception>
        public MfaAuthViewModel(IAccountContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));

            // The field starts false, so this assignment passes the change check and fills the
            // first header and instructions after resetting the PIN.
            IsRequestPinMode = true;
        }

        #region Commands

        /// <summary>
        /// Gets the RequestPin command.
        /// </summary>
        /// <value>The request pin command</value>
        public DelegateCommand RequestPin
        {
            // Each read builds a new command around the same handler, which lets ExecuteEnterPin
            // call RequestPin.Execute to rerun the request step.
            get { return new DelegateCommand(CreateSafeAction(ExecuteRequestPin)); }
        }

        /// <summary>
        /// Gets the EnterPin command.
        /// </summary>
        /// <value>The enter pin command</value>
        public DelegateCommand EnterPin
        {
            get { return new DelegateCommand(CreateSafeAction(ExecuteEnterPin)); }
        }

        #endregion

        /// <inheritdoc/>
        public override bool IsLoginEnabled => IsValid && _isEnterPinMode;

        /// <summary>
        /// Gets a value of RequestPin mode.
        /// </summary>
        public bool IsRequestPinMode
        {
            get => _isRequestPinMode;
            set
            {
                if (_isRequestPinMode != value)
                {
                    _isRequestPinMode = value;

                    // Only entering request mode rewrites the text; leaving it keeps whatever
                    // header and inlines the caller sets next.
                    if (_isRequestPinMode)
                    {
                        ResetPin();
                        Header = Properties.Resources.MfaAuthViewModel_ThisDeviceIsNotAuthorised;
                        InfoInlines = new IFormattedTextBlockInline[]
                        {
                            new FormattedTextBlockRun(Properties.Resources.MfaAuthViewModel_DeviceAuthorizationIsExpiredOrMissingYouNeedAOneTimeSecurityCodePinToAuthorizeIt),
                            new FormattedTextBlockLineBreak(),
                            new FormattedTextBlockLineBreak(),
                            new FormattedTextBlockRun(Properties.Resources.MfaAuthViewModel_PleaseClickOnTheButtonBelowAndSystemWillSendPinToYourMobilePhoneOrEmailHavingSecurityCodeYouLlBeAbleToCompleteLogin),
                        };
                    }

                    OnPropertyChanged(nameof(IsRequestPinMode));
                }
            }
        }

        /// <summary>
        /// Gets a value of EnterPin mode.
        /// </summary>
        public bool IsEnterPinMode
        {
            get => _isEnterPinMode;
            set
            {
                if (_isEnterPinMode != value)
                {
                    _isEnterPinMode = value;

                    OnPropertyChanged(nameof(IsEnterPinMode));
                }
            }
        }

        /// <inheritdoc/>
        protected override ILog GetLog()
        {
            return Log;
        }

        /// <inheritdoc/>
        protected override string GetValidatePinErrorMessage()
        {
            return Properties.Resources.MfaAuthViewModel_PinConsistsOfExactly6Digits;
        }

        #region Private

        private async Task ExecuteEnterPin()
        {
            // The PIN held by the base class is sent with type Pin, and the result is then matched
            // as an MfaAuthException.
            var result = await RunAction(() => _context.SignInWithPin(new MfaPin(Pin, MfaPinType.Pin)));

            // An expired PIN is not shown as an error: the user is told a new one was sent, the
            // typed PIN is cleared and the request step runs again; any other result goes to
            // OnActionCompleted.
            if (result is MfaAuthException mfaException && mfaException.AuthState == MfaAuthStateEnum.MfaPinIsExpired)
            {
                ElriVia.Show(null,
                    Properties.Resources.MfaAuthViewModel_OldPinHasBeenExpiredWeHaveSentYouNewOne,
                    ElriViaButtons.OK,
                    MessageBoxIcon.Asterisk);

                ResetPin();
                RequestPin.Execute();
            }
            else OnActionCompleted(result);
        }

        private async Task ExecuteRequestPin()
        {
            RequestPinInfo info = null;
            // info is assigned inside the lambda so the RequestPinInfo outlives RunAction, whose
            // own return value is checked as the failure.
            var result = await RunAction(() => info = _context.RequestPin());

            // Moving on needs both no failure and a returned info; if both are null nothing
            // changes and the screen stays in request mode.
            if (result == null && info != null)
            {
                IsRequestPinMode = false;
                IsEnterPinMode = true;
                Header = Properties.Resources.MfaAuthViewModel_SecurityCodeVerification;

                // Any transport other than Mail is described as a mobile phone.
                var mail = info.PinTransport == PinTransport.Mail
                    ? Properties.Resources.MfaAuthViewModel_EMailAddress
                    : Properties.Resources.MfaAuthViewModel_MobilePhone;

                InfoInlines = new IFormattedTextBlockInline[]
                {
                    new FormattedTextBlockRun(Properties.Resources.MfaAuthViewModel_TemporarySecurityCodePinHasBeenSentToYour + mail + " "),
                    new FormattedTextBlockBold(info.MaskedPinDestination),
                    new FormattedTextBlockRun(Properties.Resources.MfaAuthViewModel_PleaseEnterItBelowToCompleteAuthentication),
                };
            }
            else if (result != null)
            {
                // The auth state code is added to the log text only for MfaAuthException; other
                // failures log with empty text.
                var debug = result is MfaAuthException ? "Mfa result code:" + ((MfaAuthException)result).AuthState : string.Empty;
                Log.Error(result, debug);

                // The mode stays unchanged after the warning, so the user can request a PIN again.
                ElriVia.Show(null, ExceptionParser.GetAuthErrorMessage(result), ElriViaButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion
    }
}
