/*
 * Supplies a backup wizard context whose override of GetEquivalentApplications maps two
 * application types to their display names.
 */
namespace VALSAFEN.Build.Business
{
	using System.Collections.Generic;

	using DorbeVex.Client.Library.Wizards;

	public partial class OnlineBackupWizardContextBusiness : OnlineBackupWizardContext
	{
		public OnlineBackupWizardContextBusiness() : base()
		{
		}

		#region SOHO / Consumer / USA Edition utilities
		public override IEnumerable<KeyValuePair<ApplicationType, string>> GetEquivalentApplications()
		{
			// The iterator yields lazily, so each enumeration produces these pairs afresh and
			// always in this order.
			yield return new KeyValuePair<ApplicationType, string>(ApplicationType.InfiniScale, "VALSAFEN PC Backup");
            yield return new KeyValuePair<ApplicationType, string>(ApplicationType.NetworkBackup, "VALSAFEN Network Backup");
		}
		#endregion
	}
}
