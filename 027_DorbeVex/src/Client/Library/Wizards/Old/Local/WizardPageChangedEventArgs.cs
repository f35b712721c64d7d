/*
 * Event data for a wizard page change that holds the new page as a managed WizardPages value. One
 * constructor translates the ActiveX control's page-changed event through a fixed mapping. The
 * other takes a WizardPages value directly. Either way the page is set once at construction and
 * read through NewPageId.
 */
using System;
using AxLocalBackupLib;
using LocalBackupLib;

namespace DorbeVex.Client.Library.UI.OldWizards.Local
{
	public class WizardPageChangedEventArgs : System.EventArgs
	{
		private readonly WizardPages _newPageId;

		public WizardPageChangedEventArgs(_DAxLocalBackupEvents_WizardPageChangedEvent axWizardPageChangedEvent)
		{
			switch (axWizardPageChangedEvent.newPage)
			{
				case _WizardPageEnum.WIZPAGE_BACKUP_TYPE:
					_newPageId = WizardPages.BackupTypePage;
					break;
				case _WizardPageEnum.WIZPAGE_BACKUP_PREVIOUS:
					_newPageId = WizardPages.BackupPreviousPage;
					break;
				case _WizardPageEnum.WIZPAGE_BACKUP_MODE:
					// The ActiveX mode page is reported as BackupManageSchedules, not
					// BackupModePage, so this constructor never produces BackupModePage.
					_newPageId = WizardPages.BackupManageSchedules;
					break;
				case _WizardPageEnum.WIZPAGE_BACKUP_FILESET:
					_newPageId = WizardPages.BackupFilesetPage;
					break;
				case _WizardPageEnum.WIZPAGE_BACKUP_EXCLUDES:
					_newPageId = WizardPages.BackupExcludesPage;
					break;
				case _WizardPageEnum.WIZPAGE_BACKUP_LOCATION:
					_newPageId = WizardPages.BackupLocationPage;
					break;
				case _WizardPageEnum.WIZPAGE_BACKUP_SETTINGS:
					_newPageId = WizardPages.BackupSettingsPage;
					break;
				case _WizardPageEnum.WIZPAGE_BACKUP_SCHEDULE:
					_newPageId = WizardPages.BackupSchedulePage;
					break;
				case _WizardPageEnum.WIZPAGE_BACKUP_PROGRESS:
					_newPageId = WizardPages.BackupProgressPage;
					break;
				case _WizardPageEnum.WIZPAGE_RESTORE_LOCATION:
					_newPageId = WizardPages.RestoreLocationPage;
					break;
				case _WizardPageEnum.WIZPAGE_RESTORE_MODE:
					_newPageId = WizardPages.RestoreModePage;
					break;
				case _WizardPageEnum.WIZPAGE_RESTORE_FILESET:
					_newPageId = WizardPages.RestoreFilesetPage;
					break;
				case _WizardPageEnum.WIZPAGE_RESTORE_DESTINATION:
					_newPageId = WizardPages.RestoreDestinationPage;
					break;
				case _WizardPageEnum.WIZPAGE_RESTORE_SETTINGS:
					_newPageId = WizardPages.RestoreSettingsPage;
					break;
				case _WizardPageEnum.WIZPAGE_RESTORE_PROGRESS:
					_newPageId = WizardPages.RestoreProgressPage;
					break;
				// WIZPAGE_NONE has its own result, NothingPage, which handlers can tell apart from
				// an unmapped value.
				case _WizardPageEnum.WIZPAGE_NONE:
					_newPageId = WizardPages.NothingPage;
					break;
				// Any page value without a case above becomes Undefined instead of throwing.
				default:
					_newPageId = WizardPages.Undefined;
					break;
			}
		}

		/// <summary>
		/// Lets managed code raise the event for pages the translating constructor never produces,
		/// such as SummaryPage.
		/// </summary>
		public WizardPageChangedEventArgs(WizardPages newPageId)
		{
			_newPageId = newPageId;
		}

		public WizardPages NewPageId
		{
			get { return _newPageId; }
		}
	}
}
