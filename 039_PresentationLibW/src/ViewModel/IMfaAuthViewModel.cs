/*
 * Contract for a multi-factor PIN step. It toggles between request-PIN and enter-PIN modes, each
 * with its own command. It exposes a header and formatted info inlines that match
 * FormattedTextBlock.InlineList's type, and validity and login-enabled flags.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using PresentationLibW.ViewModel.FormattedTextBlockInlines;

namespace PresentationLibW.ViewModel
{
    public interface IMfaAuthViewModel : ILoginModuleViewModel
    {
        bool IsVisible { get; set; }

        bool IsValid { get; }

        string Header { get; }

        IEnumerable<IFormattedTextBlockInline> InfoInlines { get; }

        string Pin { get; set; }

        bool IsRequestPinMode { get; set; }

        bool IsEnterPinMode { get; set; }

        bool IsLoginEnabled { get; }

        DelegateCommand RequestPin { get; }

        DelegateCommand EnterPin { get; }
    }
}
