/*
 * Declares the login-module TOTP contract: a bindable Pin with validity and login-enabled flags, a
 * header and formatted info inlines, Prism commands to enter the pin or log out, a LogOut event,
 * and ResetPin.
 */
using System;
using System.Collections.Generic;

namespace PresentationLibW.ViewModel
{
    public interface ITotpAuthViewModel : ILoginModuleViewModel
    {
        bool IsVisible { get; set; }
        bool IsLoginEnabled { get; }
        bool IsValid { get; }
        string Header { get; set; }
        IEnumerable<FormattedTextBlockInlines.IFormattedTextBlockInline> InfoInlines { get; set; }
        string Pin { get; set; }

        Microsoft.Practices.Prism.Commands.DelegateCommand EnterPin { get; }
        Microsoft.Practices.Prism.Commands.DelegateCommand LogoutCommand { get; }

        event EventHandler LogOut;

        void ResetPin();
    }
}
