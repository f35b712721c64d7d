namespace DorbeVex.Client.Library.Wizards.Old
{
    /// <summary>
    /// Where the application goes once a wizard completes.
    /// </summary>
    public enum FinishResult
    {
        GoToHomePage,
        CloseApplication,
        GoToClassicView,
        Skip,
        Logout
    }

}
