/*
 * Names the five display modes a home page can switch between.
 */
namespace PresentationLibW.ViewModel
{
    public enum HomePageModes
    {
        HomePage,
        WelcomePage,
        WinFormsHost,
        BackupPoliciesViewer,
        BaremetalConfig
    }
}
