/*
 * Contract for editing and saving proxy settings: an enable switch, address, port as text, and
 * credentials. It adds a Save command, a save-success flag, and visibility, validity, enabled and
 * idle state.
 */
using Microsoft.Practices.Prism.Commands;

namespace PresentationLibW.ViewModel
{
    public interface IProxySettingsViewModel : ILoginModuleViewModel
    {
        bool ProxyEnable { get; set; }

        string Address { get; set; }

        string Port { get; set; }

        string User { get; set; }

        string Password { get; set; }

        bool IsVisible { get; set; }

        bool IsValid { get; }

        DelegateCommand Save { get; }

        bool IsEnabled { get; }

        bool IsIdle { get; }

        bool ShowSaveSuccess { get; }
    }
}
