// Stands for the rest of the type-library interop of the local-backup ActiveX control (LocalBackupLib,
// the "AxLocalBackup" OCX; the control is not available): its event interface, event delegates and the
// wizard page/control enums, as far as part 009's event sink and part 027's wizards use them. The enum
// values are numbered in the order of the names; the control's own numbers are not known.
using System;
using System.Runtime.InteropServices;

namespace LocalBackupLib
{
    public enum _WizardPageEnum
    {
        WIZPAGE_NONE = 0,
        WIZPAGE_BACKUP_TYPE,
        WIZPAGE_BACKUP_MODE,
        WIZPAGE_BACKUP_PREVIOUS,
        WIZPAGE_BACKUP_FILESET,
        WIZPAGE_BACKUP_EXCLUDES,
        WIZPAGE_BACKUP_LOCATION,
        WIZPAGE_BACKUP_SETTINGS,
        WIZPAGE_BACKUP_SCHEDULE,
        WIZPAGE_BACKUP_PROGRESS,
        WIZPAGE_RESTORE_MODE,
        WIZPAGE_RESTORE_LOCATION,
        WIZPAGE_RESTORE_FILESET,
        WIZPAGE_RESTORE_DESTINATION,
        WIZPAGE_RESTORE_SETTINGS,
        WIZPAGE_RESTORE_PROGRESS
    }

    public enum _WizardControlEnum
    {
        eShowNothing = 0,
        eShowFullbackup,
        eShowIncrementalbackup,
        eShowCreateIncremental,
        eShowSelExisting,
        eShowMgScheds
    }

    [ComImport, Guid("44C656E2-0515-11E0-B88E-001D60AF2322"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DAxLocalBackupEvents
    {
        [DispId(1)] void DoShowSchedule(string a);
        [DispId(2)] void OnCancel();
        [DispId(3)] void BackupFinished(int a, string b, bool c);
        [DispId(4)] void BackupStarted(string a);
        [DispId(5)] void RestoreFinished(int a, string b, bool c);
        [DispId(6)] void RestoreStarted(string a);
        [DispId(7)] void WizardPageChanged(_WizardPageEnum a, _WizardPageEnum b);
        [DispId(8)] void WizardButtonStateChanged(uint a);
        [DispId(9)] void ConfirmDialog(string a, int b, ref int c);
        [DispId(10)] void WizardPageControlChanged(_WizardControlEnum a);
        [DispId(11)] void DoShowManageSchedule();
        [DispId(12)] void OnQueryWaitTime(ref uint a);
    }

    public delegate void _DAxLocalBackupEvents_DoShowScheduleEventHandler(string a);
    public delegate void _DAxLocalBackupEvents_OnCancelEventHandler();
    public delegate void _DAxLocalBackupEvents_BackupFinishedEventHandler(int a, string b, bool c);
    public delegate void _DAxLocalBackupEvents_BackupStartedEventHandler(string a);
    public delegate void _DAxLocalBackupEvents_RestoreFinishedEventHandler(int a, string b, bool c);
    public delegate void _DAxLocalBackupEvents_RestoreStartedEventHandler(string a);
    public delegate void _DAxLocalBackupEvents_WizardPageChangedEventHandler(_WizardPageEnum a, _WizardPageEnum b);
    public delegate void _DAxLocalBackupEvents_WizardButtonStateChangedEventHandler(uint a);
    public delegate void _DAxLocalBackupEvents_ConfirmDialogEventHandler(string a, int b, ref int c);
    public delegate void _DAxLocalBackupEvents_WizardPageControlChangedEventHandler(_WizardControlEnum a);
    public delegate void _DAxLocalBackupEvents_DoShowManageScheduleEventHandler();
    public delegate void _DAxLocalBackupEvents_OnQueryWaitTimeEventHandler(ref uint a);

    [ComVisible(false)]
    public interface _DAxLocalBackupEvents_Event
    {
        event _DAxLocalBackupEvents_DoShowScheduleEventHandler DoShowSchedule;
        event _DAxLocalBackupEvents_OnCancelEventHandler OnCancel;
        event _DAxLocalBackupEvents_BackupFinishedEventHandler BackupFinished;
        event _DAxLocalBackupEvents_BackupStartedEventHandler BackupStarted;
        event _DAxLocalBackupEvents_RestoreFinishedEventHandler RestoreFinished;
        event _DAxLocalBackupEvents_RestoreStartedEventHandler RestoreStarted;
        event _DAxLocalBackupEvents_WizardPageChangedEventHandler WizardPageChanged;
        event _DAxLocalBackupEvents_WizardButtonStateChangedEventHandler WizardButtonStateChanged;
        event _DAxLocalBackupEvents_ConfirmDialogEventHandler ConfirmDialog;
        event _DAxLocalBackupEvents_WizardPageControlChangedEventHandler WizardPageControlChanged;
        event _DAxLocalBackupEvents_DoShowManageScheduleEventHandler DoShowManageSchedule;
        event _DAxLocalBackupEvents_OnQueryWaitTimeEventHandler OnQueryWaitTime;
    }
}
