// Stands for the event-argument classes of AxLocalBackupLib, the AxHost wrapper generated for the
// local-backup ActiveX control (not available): the two events 027's old local wizard turns into
// WizardPageChangedEventArgs and WizardPageControlChangedEventArgs. Fields as the wrapper names them.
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
