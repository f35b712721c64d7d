using System;
using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement.User;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// The classic main window of ValleLin (Config.ShowWizard false) for the signed-in account.
    /// Its menu logs out or switches to the wizard home page: it then closes, and ValleLinContext
    /// reads IsLogout and RunWizards to open the next view. Closing it otherwise ends the program.
    /// </summary>
    public class FrmClassicView : VALSAFENForm
    {
        private readonly Account account;
        private MenuStrip menuStrip;
        private ToolStripMenuItem mnuFile;
        private ToolStripMenuItem mnuRunWizards;
        private ToolStripMenuItem mnuLogout;
        private ToolStripMenuItem mnuExit;
        private Label lblAccount;

        public FrmClassicView(Account account)
        {
            this.account = account;
            this.InitializeComponent();
            this.lblAccount.Text = account.Login;
        }

        public bool IsLogout { get; private set; }

        public bool RunWizards { get; private set; }

        private void InitializeComponent()
        {
            this.menuStrip = new MenuStrip();
            this.mnuFile = new ToolStripMenuItem("&File");
            this.mnuRunWizards = new ToolStripMenuItem("&Wizards", null, this.mnuRunWizards_Click);
            this.mnuLogout = new ToolStripMenuItem("&Log out", null, this.mnuLogout_Click);
            this.mnuExit = new ToolStripMenuItem("E&xit", null, (sender, e) => this.Close());
            this.lblAccount = new Label();
            this.mnuFile.DropDownItems.AddRange(new ToolStripItem[] { this.mnuRunWizards, this.mnuLogout, this.mnuExit });
            this.menuStrip.Items.Add(this.mnuFile);
            this.lblAccount.Dock = DockStyle.Top;
            this.lblAccount.Name = "lblAccount";
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.lblAccount);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "FrmClassicView";
        }

        private void mnuRunWizards_Click(object sender, EventArgs e)
        {
            this.RunWizards = true;
            this.Close();
        }

        private void mnuLogout_Click(object sender, EventArgs e)
        {
            this.IsLogout = true;
            this.Close();
        }
    }
}
