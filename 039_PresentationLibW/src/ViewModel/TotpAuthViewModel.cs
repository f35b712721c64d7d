/*
 * Handles entry of a time-based one-time code during sign-in. EnterPin sends Pin to the account
 * context as a Totp MfaPin through the base class's RunAction, then branches on the exception it
 * returns. An expired code shows a message box and clears the pin without reporting. Too many
 * attempts clears the pin and is then reported. Any other result, including null for success, goes
 * straight to OnActionCompleted. LogoutCommand clears the pin and raises LogOut.
 */
using System;
using System.Windows.Forms;
using Microsoft.Practices.Prism.Commands;
using Operations;
using Operations.Logger;
using PresentationLibW.Properties;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Wizards;

namespace PresentationLibW.ViewModel
{
    public class TotpAuthViewModel : BaseAuthViewModel, ITotpAuthViewModel
    {
        private static readonly ILog Log = Context.I.LogManager.GetLog<TotpAuthViewModel>();
        private readonly IAccountContext _context;

        public event EventHandler LogOut;

        public TotpAuthViewModel(IAccountContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            Header = Resources.MfaAuthViewModel_SecurityCodeVerification;
            InfoInlines = new FormattedTextBlockInlines.IFormattedTextBlockInline[]
            {
                new FormattedTextBlockInlines.FormattedTextBlockRun(Resources.TotpAuthViewModel_EnterCode)
            };
        }

        /// <summary>
        /// A new DelegateCommand is built on every read of this property.
        /// </summary>
        public DelegateCommand EnterPin => new DelegateCommand(CreateSafeAction(ExecuteEnterPin));

        public DelegateCommand LogoutCommand => new DelegateCommand(() =>
        {
            ResetPin();
            LogOut?.Invoke(this, EventArgs.Empty);
        });

        protected override ILog GetLog()
        {
            return Log;
        }

        protected override string GetValidatePinErrorMessage()
        {
            return Resources.MfaAuthViewModel_CodeConsistsOfExactly6Digits;
        }

        private async System.Threading.Tasks.Task ExecuteEnterPin()
        {
            var ex = await RunAction(() =>
            {
                _context.SignInWithPin(new MfaPin(Pin, MfaPinType.Totp));
            });

            switch (ex)
            {
                // This case does not call OnActionCompleted, so listeners are not told of the
                // expired attempt and the pin is cleared for a new one.
                case MfaAuthException { AuthState: MfaAuthStateEnum.SmsCodeExpired }:
                    ElriVia.Show(null, Resources.TotpAuthViewModel_OldCodeHasBeenExpired,
                        ElriViaButtons.OK, MessageBoxIcon.Asterisk);
                    ResetPin();
                    break;
                case MfaAuthException { AuthState: MfaAuthStateEnum.TotpTryCodeAmountExceed }:
                    ResetPin();
                    // Jumps to the default case so the exceeded-attempts error is still reported
                    // after the pin has been cleared.
                    goto default;
                default:
                    OnActionCompleted(ex);
                    break;
            }
        }
    }
}
