/*
 * Adds to the online backup wizard context a lazily built list pairing two application types with
 * strings obtained from a.z.
 */
namespace VALSAFEN.Build.Business
{
    using System.Collections.Generic;
    using DorbeVex.Client.Library.Wizards;

    public partial class OnlineBackupWizardContextBusiness : OnlineBackupWizardContext
    {


        public IEnumerable<KeyValuePair<ApplicationType, string>> ApplicationTypeValues
        {
            // Each enumeration rebuilds both pairs and calls a.z again, always yielding Backup
            // first, then VaultRecovery.
            get
            {
                yield return new KeyValuePair<ApplicationType, string>(ApplicationType.Backup, a.z(-1529770942));
                yield return new KeyValuePair<ApplicationType, string>(ApplicationType.VaultRecovery, a.z(-1529770955));
                yield break;
            }
        }

    }
}
