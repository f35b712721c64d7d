using System;
using System.Windows.Forms;
using DorbeVex.Client.Library.UI.OldWizards;

namespace DorbeVex.LocalBackup
{
    /// <summary>
    /// The LStorage program's run: the local backup wizard in its own window, ending the program
    /// when the window closes. Not in the first commit: what LStorage's Main starts. 039's home
    /// page starts "LStorage.exe -backup" and "LStorage.exe -restore "set file"". A backup's Finish
    /// with "Go to the home page" chosen opens the wizard again at its first page.
    /// </summary>
    public class LocalBackupContext : ApplicationContext
    {
        private readonly bool restore;
        private FinishResult finishResult;

        public LocalBackupContext(string[] args)
        {
            Design.Mode = false;
            FrmRunWizard form = new FrmRunWizard();
            restore = args.Length > 0 && args[0] == "-restore";
            if (restore)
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
            Open(form);
        }

        /// <summary>
        /// A finished backup sets the summary's choice before it closes the window; a cancel or
        /// the window's close box leaves CloseApplication. It is read on Closing, since the
        /// window's own FormClosing cancels the wizard, which sets the choice once more.
        /// </summary>
        private void Open(FrmRunWizard form)
        {
            form.FinishResult = FinishResult.CloseApplication;
            form.Closing += (sender, e) => finishResult = form.FinishResult;
            MainForm = form;
            form.Show();
        }

        protected override void OnMainFormClosed(object sender, EventArgs e)
        {
            if (!restore && finishResult == FinishResult.GoToHomePage)
            {
                FrmRunWizard form = new FrmRunWizard();
                form.LoadBackupUI();
                Open(form);
                return;
            }
            base.OnMainFormClosed(sender, e);
        }
    }
}
