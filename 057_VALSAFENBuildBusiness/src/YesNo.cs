namespace VALSAFEN.PresentationLibW.DialogBoxes
{
    /// <summary>
    /// The captions of the yes/no choices the sign-up asks (OnlineBackupWizardContextBusiness's
    /// popular applications), named by their texts.
    /// </summary>
    public static class YesNo
    {
        public static string windows_only_supports_Windows_Other
        {
            get { return "Windows only (supports Windows/Other)"; }
        }

        public static string thick_clients_Windows_desktop_apps_not_only_MS_Office_QuickBooks
        {
            get { return "Thick clients (Windows desktop apps, not only MS Office: QuickBooks...)"; }
        }
    }
}
