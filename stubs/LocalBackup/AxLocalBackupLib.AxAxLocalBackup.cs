// Stands for AxLocalBackupLib.AxAxLocalBackup, the AxHost wrapper of the local-backup ActiveX control
// (a host component that is not available), and the event-argument classes of its other events.
// Only the members 027's local backup and restore wizards call: a plain control that takes the
// calls, shows none of the control's own pages and reports no wizard buttons (the wizards then
// keep their own buttons as they are). The backup runner it names is LStorage.exe beside the
// program, which the schedule tasks start with their arguments.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using LocalBackupLib;

namespace AxLocalBackupLib
{
    public class AxAxLocalBackup : Control, ISupportInitialize
    {
        public event _DAxLocalBackupEvents_DoShowScheduleEventHandler DoShowSchedule;
        public event EventHandler OnCancel;
        public event _DAxLocalBackupEvents_BackupFinishedEventHandler BackupFinished;
        public event _DAxLocalBackupEvents_BackupStartedEventHandler BackupStarted;
        public event _DAxLocalBackupEvents_RestoreFinishedEventHandler RestoreFinished;
        public event _DAxLocalBackupEvents_RestoreStartedEventHandler RestoreStarted;
        public event _DAxLocalBackupEvents_WizardPageChangedEventHandler WizardPageChanged;
        public event _DAxLocalBackupEvents_WizardButtonStateChangedEventHandler WizardButtonStateChanged;
        public event _DAxLocalBackupEvents_ConfirmDialogEventHandler ConfirmDialog;
        public event _DAxLocalBackupEvents_WizardPageControlChangedEventHandler WizardPageControlChanged;
        public event EventHandler DoShowManageSchedule;

        private string backupName = string.Empty;

        public AxHost.State OcxState { get; set; }

        public string BackupRunner => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LStorage.exe");

        public object CurrentWizardButtons => null;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void ShowBackupUI()
        {
        }

        public void ShowRestoreUI()
        {
        }

        public void ShowRestoreFileUI(string fileName)
        {
            backupName = fileName;
        }

        public void ShowManagedBackupUI(string scheduleName)
        {
        }

        public void ShowAfterScheduleSettingUI(int page)
        {
        }

        public void ShowAddModifyFileExclusionFilters()
        {
        }

        public void ShowMiscBackupSettings()
        {
        }

        public void SaveScheduledFileset()
        {
        }

        public int CreateBackupFromTemplate(string fileName)
        {
            backupName = fileName;
            return File.Exists(fileName) ? 1 : 0;
        }

        public void Cancel()
        {
        }

        public string GetFolderList() => string.Empty;

        public string GetFilelist() => string.Empty;

        public int GetIsIncremental() => 0;

        public string GetBackupName() => backupName;
    }

    public delegate void _DAxLocalBackupEvents_DoShowScheduleEventHandler(object sender, _DAxLocalBackupEvents_DoShowScheduleEvent e);
    public delegate void _DAxLocalBackupEvents_BackupFinishedEventHandler(object sender, _DAxLocalBackupEvents_BackupFinishedEvent e);
    public delegate void _DAxLocalBackupEvents_BackupStartedEventHandler(object sender, _DAxLocalBackupEvents_BackupStartedEvent e);
    public delegate void _DAxLocalBackupEvents_RestoreFinishedEventHandler(object sender, _DAxLocalBackupEvents_RestoreFinishedEvent e);
    public delegate void _DAxLocalBackupEvents_RestoreStartedEventHandler(object sender, _DAxLocalBackupEvents_RestoreStartedEvent e);
    public delegate void _DAxLocalBackupEvents_WizardPageChangedEventHandler(object sender, _DAxLocalBackupEvents_WizardPageChangedEvent e);
    public delegate void _DAxLocalBackupEvents_WizardButtonStateChangedEventHandler(object sender, _DAxLocalBackupEvents_WizardButtonStateChangedEvent e);
    public delegate void _DAxLocalBackupEvents_ConfirmDialogEventHandler(object sender, _DAxLocalBackupEvents_ConfirmDialogEvent e);
    public delegate void _DAxLocalBackupEvents_WizardPageControlChangedEventHandler(object sender, _DAxLocalBackupEvents_WizardPageControlChangedEvent e);

    public class _DAxLocalBackupEvents_DoShowScheduleEvent
    {
        public string pwcsFileName;

        public _DAxLocalBackupEvents_DoShowScheduleEvent(string pwcsFileName)
        {
            this.pwcsFileName = pwcsFileName;
        }
    }

    public class _DAxLocalBackupEvents_BackupStartedEvent
    {
        public string pwcsFileName;

        public _DAxLocalBackupEvents_BackupStartedEvent(string pwcsFileName)
        {
            this.pwcsFileName = pwcsFileName;
        }
    }

    public class _DAxLocalBackupEvents_RestoreStartedEvent
    {
        public string pwcsFileName;

        public _DAxLocalBackupEvents_RestoreStartedEvent(string pwcsFileName)
        {
            this.pwcsFileName = pwcsFileName;
        }
    }

    public class _DAxLocalBackupEvents_BackupFinishedEvent
    {
        public int hResult;
        public string pwcsDescription;
        public bool bClose;

        public _DAxLocalBackupEvents_BackupFinishedEvent(int hResult, string pwcsDescription, bool bClose)
        {
            this.hResult = hResult;
            this.pwcsDescription = pwcsDescription;
            this.bClose = bClose;
        }
    }

    public class _DAxLocalBackupEvents_RestoreFinishedEvent
    {
        public int hResult;
        public string pwcsDescription;
        public bool bClose;

        public _DAxLocalBackupEvents_RestoreFinishedEvent(int hResult, string pwcsDescription, bool bClose)
        {
            this.hResult = hResult;
            this.pwcsDescription = pwcsDescription;
            this.bClose = bClose;
        }
    }

    public class _DAxLocalBackupEvents_WizardButtonStateChangedEvent
    {
        public uint uPos;

        public _DAxLocalBackupEvents_WizardButtonStateChangedEvent(uint uPos)
        {
            this.uPos = uPos;
        }
    }

    public class _DAxLocalBackupEvents_ConfirmDialogEvent
    {
        public string pwcsFileName;
        public int lType;
        public int lpResult;

        public _DAxLocalBackupEvents_ConfirmDialogEvent(string pwcsFileName, int lType, int lpResult)
        {
            this.pwcsFileName = pwcsFileName;
            this.lType = lType;
            this.lpResult = lpResult;
        }
    }
}
