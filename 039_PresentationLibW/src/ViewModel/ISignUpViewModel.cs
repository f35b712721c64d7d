/*
 * Declares the login-module sign-up form contract: bindable name, username, phone and
 * password-confirmation fields, an Ultrasafe option, a Prism SignUp command, and read-only
 * validity, enabled and idle state plus button texts.
 */
namespace PresentationLibW.ViewModel
{
    public interface ISignUpViewModel : ILoginModuleViewModel
    {
        bool IsVisible { get; set; }
        bool IsAvailable { get; }
        bool IsUltrasafe { get; set; }
        bool IsUltrasafeVisible { get; }
        string FullName { get; set; }
        string Username { get; set; }
        bool PhoneAvailable { get; }
        string Phone { get; set; }
        string Password { get; set; }
        string ConfirmPassword { get; set; }
        bool LogInAutomatically { get; set; }
        Microsoft.Practices.Prism.Commands.DelegateCommand SignUp { get; }
        bool IsValid { get; }
        string UltrasafeToolTip { get; }
        bool IsEnabled { get; }
        bool IsIdle { get; }
        string SignUpButtonText { get; }
        string OpenSsoButtonText { get; }
    }
}
