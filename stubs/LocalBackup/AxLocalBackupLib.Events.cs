// Stands for the event-argument classes and event delegates of AxLocalBackupLib, the AxHost wrapper
// generated for the local-backup ActiveX control (not available): the events 027's old local wizard
// handles (WizardPageChanged and WizardPageControlChanged become WizardPageChangedEventArgs and
// WizardPageControlChangedEventArgs). Fields as the wrapper names them.
using LocalBackupLib;

namespace AxLocalBackupLib
{
    public class _DAxLocalBackupEvents_WizardPageChangedEvent
    {
        public _WizardPageEnum oldPage;
        public _WizardPageEnum newPage;

        public _DAxLocalBackupEvents_WizardPageChangedEvent(_WizardPageEnum oldPage, _WizardPageEnum newPage)
        {
            this.oldPage = oldPage;
            this.newPage = newPage;
        }
    }

    public class _DAxLocalBackupEvents_WizardPageControlChangedEvent
    {
        public _WizardControlEnum ctrl;

        public _DAxLocalBackupEvents_WizardPageControlChangedEvent(_WizardControlEnum ctrl)
        {
            this.ctrl = ctrl;
        }
    }
}

namespace AxLocalBackupLib
{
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
        public _DAxLocalBackupEvents_DoShowScheduleEvent(string pwcsFileName) { this.pwcsFileName = pwcsFileName; }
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

    public class _DAxLocalBackupEvents_BackupStartedEvent
    {
        public string pwcsFileName;
        public _DAxLocalBackupEvents_BackupStartedEvent(string pwcsFileName) { this.pwcsFileName = pwcsFileName; }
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

    public class _DAxLocalBackupEvents_RestoreStartedEvent
    {
        public string pwcsFileName;
        public _DAxLocalBackupEvents_RestoreStartedEvent(string pwcsFileName) { this.pwcsFileName = pwcsFileName; }
    }

    public class _DAxLocalBackupEvents_WizardButtonStateChangedEvent
    {
        public uint uPos;
        public _DAxLocalBackupEvents_WizardButtonStateChangedEvent(uint uPos) { this.uPos = uPos; }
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
