/*
 * Contract for the main sign-in view model. It holds credentials, an automatic-login option, and a
 * previous-logins menu. It offers SignIn and ForgotPassword commands, where the latter is shown
 * according to ForgotPasswordVisible. It also exposes validity, visibility, enabled and idle flags
 * and the inherited start/complete events.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;

namespace PresentationLibW.ViewModel
{
    public interface ISignInViewModel : ILoginModuleViewModel
    {
        string Username { get; set; }

        string Password { get; set; }

        bool LogInAutomatically { get; set; }

        DelegateCommand SignIn { get; }

        bool IsValid { get; }

        IEnumerable<MenuItem> PreviousLoginsMenuItems { get; }

        bool IsVisible { get; set; }

        DelegateCommand ForgotPassword { get; }

        bool ForgotPasswordVisible { get; }

        bool IsEnabled { get; }

        bool IsIdle { get; }
    }
}
