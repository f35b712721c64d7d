/*
 * Overrides the wizard context's list of popular applications with a fixed, ordered sequence of
 * two application types, each paired with a YesNo string.
 */
using VALSAFEN.PresentationLibW.DialogBoxes;
using DorbeVex.Client.Library.Wizards;
using System.Collections.Generic;

namespace VALSAFEN.Build.Business
{
    public partial class OnlineBackupWizardContextBusiness : OnlineBackupWizardContext
    {
        /// <summary>
        /// Iterator: the pairs are produced lazily, WindowsClient first, and each new enumeration
        /// yields them again.
        /// </summary>
        public override IEnumerable<KeyValuePair<ApplicationType, string>> EnumeratePopularApplications()
        {
            yield return new KeyValuePair<ApplicationType, string>(ApplicationType.WindowsClient, YesNo.windows_only_supports_Windows_Other);
            yield return new KeyValuePair<ApplicationType, string>(ApplicationType.OtherThickClient, YesNo.thick_clients_Windows_desktop_apps_not_only_MS_Office_QuickBooks);
        }
    }
}
