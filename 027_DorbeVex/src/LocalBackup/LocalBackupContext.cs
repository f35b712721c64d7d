using System;
using System.Windows.Forms;

namespace DorbeVex.LocalBackup
{
    /// <summary>
    /// The LStorage program's run: the local backup wizard in its own window, ending the program
    /// when the window closes. Not in the first commit: what LStorage's Main starts. 039's home
    /// page starts "LStorage.exe -backup" and "LStorage.exe -restore "set file"".
    /// </summary>
    public class LocalBackupContext : ApplicationContext
    {
        public LocalBackupContext(string[] args)
        {
            Design.Mode = false;
            FrmRunWizard form = new FrmRunWizard();
            if (args.Length > 0 && args[0] == "-restore")
            {
                if (args.Length > 1 && args[1].Length > 0)
                    form.LoadRestoreFileUI(args[1]);
                else
                    form.LoadRestoreUI();
            }
            else
            {
                form.LoadBackupUI();
            }
            MainForm = form;
            form.Show();
        }
    }
}
