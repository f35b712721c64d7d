/*
 * Declares the old local wizard's page identifiers and two delegates for page-change and
 * page-control-change notifications. Values are explicit and run from 0 (Undefined) to 19
 * (SummaryPage), so reordering members keeps their numbers.
 */
using System;
using System.Timers;

namespace DorbeVex.Client.Library.UI.OldWizards.Local
{
	public delegate void WizardPageChangedHandler(Object LocalBackupContainer, WizardPageChangedEventArgs PageChangedInfo);
	public delegate void WizardPageControlChangedHandler(Object LocalBackupContainer, WizardPageControlChangedEventArgs ctrl);

	public enum WizardPages
	{
		Undefined = 0,
		NothingPage = 1,
		BackupTypePage = 2,
		BackupModePage = 3,
		BackupPreviousPage = 4,
		BackupManageSchedules = 5,
		BackupFilesetPage = 6,
		BackupExcludesPage = 7,
		BackupLocationPage = 8,
		BackupSettingsPage = 9,
		BackupSchedulePage = 10,
		BackupProgressPage = 11,
		RestoreLocationPage = 12,
		RestoreModePage = 13,
		RestoreDestinationPage = 14,
		RestoreFilesetPage = 15,
		RestoreSettingsPage = 16,
		RestoreProgressPage = 17,
		EditScedulePage = 18,
		SummaryPage = 19,
	}
}
