/*
 * Outcomes that IFinishStep.FinishWizard returns once a wizard's last step has completed.
 */
namespace DorbeVex.Client.Library.UI.OldWizards
{
    public enum FinishResult
    {
        GoToHomePage,
        CloseApplication,
        GoToClassicView,
        Skip,
        Logout,
        Restore,
        ApiConsoleConnect,
        ClassicConsoleConnect,
        RetryLogin
    }

}
