/*
 * Replaces the wizard context's application type list with two fixed entries, each paired with the
 * label LV() returns for a key.
 */
using System.Collections.Generic;
using DorbeVex.Client.Library.Wizards;

namespace VALSAFEN.Build.Business
{
    public partial class OnlineBackupWizardContextBusiness : OnlineBackupWizardContext
    {
        /// <summary>
        /// Hides rather than overrides, so callers holding a base-class reference still get the
        /// base list.
        /// </summary>
        new public IEnumerable<KeyValuePair<ApplicationType, string>> ApplicationTypes
        {
            get
            {
                // Built lazily, so LV() runs again on every enumeration.
                yield return new KeyValuePair<ApplicationType, string>(ApplicationType.SqlServerAgent, "app_onlinebackupsqlserveragent".LV());
                yield return new KeyValuePair<ApplicationType, string>(ApplicationType.SqlBrick, "app_onlinebackupsqlbrick".LV());
            }
        }
    }
}
