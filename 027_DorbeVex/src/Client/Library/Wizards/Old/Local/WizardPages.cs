/*
 * Identifies the wizard's pages: Undefined and NothingPage, then the backup pages, the restore
 * pages, a schedule-edit page and a summary page. None has an explicit value, so the numbers
 * follow declaration order from zero.
 */
namespace DorbeVex.Client.Library.Wizards.Old.Local
{
    /// <summary>
    /// Wizard pages Collection
    /// </summary>
    public enum WizardPages
    {
        Undefined,
        NothingPage,
        BackupTypePage,
        BackupModePage,
        BackupPreviousPage,
        BackupManageSchedules,    
        BackupFilesetPage,
        BackupExcludesPage,
        BackupLocationPage,
        BackupSettingsPage,
        BackupSchedulePage,
        BackupProgressPage,
        RestoreLocationPage,
        RestoreModePage,
        RestoreDestinationPage,
        RestoreFilesetPage,
        RestoreSettingsPage,
        RestoreProgressPage,
        EditScedulePage,
        SummaryPage
    }
}
