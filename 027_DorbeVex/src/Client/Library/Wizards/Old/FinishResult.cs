/*
 * Outcomes a wizard can report when finishing, including skip and logout.
 */
namespace DorbeVex.Client.Library.Wizards.Old
{
    public enum FinishResult
    {
        GoToHomePage,
        CloseApplication,
        GoToClassicView,
        Skip,
        Logout
    }
}
