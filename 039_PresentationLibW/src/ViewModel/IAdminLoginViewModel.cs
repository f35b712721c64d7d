/*
 * Contract for an administrator login view model. It provides bindable username and admin
 * credential fields, a menu of previous logins, and a LoginAsAdmin command. It also exposes
 * visibility, validity, enabled and idle flags, plus the inherited action events.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;

namespace PresentationLibW.ViewModel
{
    public interface IAdminLoginViewModel : ILoginModuleViewModel
    {
        bool IsVisible { get; set; }

        string Username { get; set; }

        IEnumerable<MenuItem> PreviousLoginsMenuItems { get; }

        string AdminUsername { get; set; }

        string AdminPassword { get; set; }

        DelegateCommand LoginAsAdmin { get; }

        bool IsValid { get; }

        bool IsEnabled { get; }

        bool IsIdle { get; }
    }
}
