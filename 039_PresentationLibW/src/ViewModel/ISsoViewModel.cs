/*
 * Login-module view model whose only added member is a settable visibility flag.
 */
namespace PresentationLibW.ViewModel
{
    public interface ISsoViewModel : ILoginModuleViewModel
    {
        bool IsVisible { get; set; }
    }
}
