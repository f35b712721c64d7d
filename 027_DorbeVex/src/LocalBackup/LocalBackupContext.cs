using System;
using System.Windows.Forms;

namespace DorbeVex.LocalBackup
{
    /// <summary>
    /// The LStorage program's run: the local backup wizard in its own window, ending the program
    /// when the window closes. Not in the first commit: what LStorage's Main starts.
    /// </summary>
    public class LocalBackupContext : ApplicationContext
    {
        public LocalBackupContext(string[] args)
        {
            Design.Mode = false;
            FrmRunWizard form = new FrmRunWizard();
            form.LoadBackupUI();
            MainForm = form;
            form.Show();
        }
    }
}
