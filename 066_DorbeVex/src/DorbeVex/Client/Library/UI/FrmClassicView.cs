using System;
using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.FileSystem;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Web;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.UserControls;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// The classic main window of ValleLin (Config.ShowWizard false) for the signed-in account.
    /// Its menu logs out or switches to the wizard home page: it then closes, and ValleLinContext
    /// reads IsLogout and RunWizards to open the next view. Closing it otherwise ends the program.
    /// Its Backup page holds the backup tree (the account's stored backup set, saved again when the
    /// window closes) and its Restore page the recovery
    /// control, which shows the backed-up files once the recovery data is refreshed from the server.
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
        private TabControl tabs;
        private TabPage tabBackup;
        private TabPage tabRestore;
        private BackupTree backupTree;
        private RecoveryControl recoveryControl;

        public FrmClassicView(Account account)
        {
            this.account = account;
            this.InitializeComponent();
            this.lblAccount.Text = account.Login;
        }

        public BackupTree BackupTree => this.backupTree;

        public RecoveryControl RecoveryControl => this.recoveryControl;

        /// <summary>
        /// Refreshes the account's recovery data from the server and shows its systems in the
        /// recovery control.
        /// </summary>
        public void LoadRecoveryTree()
        {
            RecoveryService service = RecoveryService.Get(this.account);
            // The refresh runs off this window's thread, which its continuations would wait for.
            System.Threading.Tasks.Task.Run(() => service.StartRefresh(WS.Binding)).Wait();
            this.recoveryControl.LoadTree(new RecoveryStore().GetSystems(new Root()));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.backupTree.FileProvider = new FileSystemProvider();
            // The tree shows, and changes, the account's stored backup set.
            OnlineBackupRepository.Load(this.account.Login, this.backupTree.ProtectManager);
            this.backupTree.LoadStartNodes(this.account.Login);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Whatever closes the window (Exit, Log out, Wizards), the set chosen on the Backup page
            // is kept before Closed lets ValleLinContext open the next view.
            OnlineBackupRepository.Save(this.account.Login, this.backupTree.ProtectManager, true);
            base.OnClosed(e);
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
            this.tabs = new TabControl { Dock = DockStyle.Fill, Name = "tabs" };
            this.tabBackup = new TabPage("Backup") { Name = "tabBackup" };
            this.tabRestore = new TabPage("Restore") { Name = "tabRestore" };
            this.backupTree = new BackupTree { Dock = DockStyle.Fill, Name = "backupTree" };
            // Restore and Delete are chosen from the control's menus here, not by check boxes.
            this.recoveryControl = new RecoveryControl { Dock = DockStyle.Fill, Name = "recoveryControl", ShowCheckBoxes = false };
            this.tabBackup.Controls.Add(this.backupTree);
            this.tabRestore.Controls.Add(this.recoveryControl);
            this.tabs.TabPages.AddRange(new[] { this.tabBackup, this.tabRestore });
            this.tabs.SelectedIndexChanged += (sender, e) =>
            {
                if (this.tabs.SelectedTab == this.tabRestore) this.LoadRecoveryTree();
            };
            this.mnuFile.DropDownItems.AddRange(new ToolStripItem[] { this.mnuRunWizards, this.mnuLogout, this.mnuExit });
            this.menuStrip.Items.Add(this.mnuFile);
            this.lblAccount.Dock = DockStyle.Top;
            this.lblAccount.Name = "lblAccount";
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(this.tabs);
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
