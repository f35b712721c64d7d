/*
 * Shows a fixed-size WinForms home screen with account figures and three tab panels (backup,
 * restore and support), whose buttons hand work to wizard, backup and navigation helpers on the
 * base class. The ActiveTab property is the one place that swaps tab images and stacking order.
 * The tab hover handlers read ActiveTab, so hover art never replaces the active tab's art. Hint
 * handlers share one promo label: they set its text on hover and put the welcome line back on
 * leave. The constructor must call InitializeComponent before it touches ActiveTab or any label,
 * because those controls are null until then.
 */
namespace DorbeVex.Client.Library.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using VALSAFEN.Client.Core;
    using VALSAFEN.Client.Core.DB.Repositories;
    using VALSAFEN.Client.Core.Engines.Domain;
    using VALSAFEN.Client.Core.Schedule;
    using VALSAFEN.Client.Core.Settings;
    using VALSAFEN.Integration.Scheduler2;
    using VALSAFEN.SharedEverywhere;
    using VALSAFEN.Integration.Scheduler2.TaskTimes;
    using DorbeVex.Client.Library.UI.Controls;
    using DorbeVex.Client.Library.TaskSheduler;
    using DorbeVex.Common;
    using Task = Microsoft.Win32.TaskScheduler.Task;
    using System.Windows.Forms;

    public class FrmNewWizardHomePage : FrmBaseWizardHomePage
    {        
        /// <summary>
        /// The lower-case names are matched without regard to case against control names in the
        /// hover handlers ("backup" inside "BTNBACKUPTB"), so renaming a value or a tab picture box
        /// breaks the active-tab check.
        /// </summary>
        private enum HomeTabs { backup, restore, support }
        /// <summary>
        /// ToString of each value ("normal", "hot", "active") must equal a key set on the tab image
        /// lists in InitializeComponent; a key that doesn't match leaves the tab without its image.
        /// </summary>
        private enum ImageKeys { normal, hot, active }

        /// <summary>
        /// Backing field for ActiveTab, written only at the end of its setter.
        /// </summary>
        private HomeTabs activeTab;
        private IContainer components;
        private PictureBox btnBackupTb;
        private PictureBox btnRestoreTb;
        private Label lblWelcome;
        private Label lblPromo;
        private Label label5;
        private SButton btnMenu;
        private ImageList imgMenu;
        private ContextMenuStrip mnuMenu;
        private ToolStripMenuItem miClassicView;
        private ToolStripMenuItem miLogout;
        private ToolStripMenuItem miOptions;
        private SButton btnRunLRW;
        private SButton btnRunORW;
        private Label label7;
        private LinkLabel lnkWebPortal;
        private Label lblExpirationDate;
        private Label lblAvailableSpace;
        private Label lblUsedSpace;
        private Label label4;
        private Label label2;
        private Label label3;
        private Label label6;
        private PictureBox btnSupportTb;
        private ImageList imgSupportTab;
        private Panel pnlSupport;
        private Label label8;
        private ContextMenuStrip mnuRunLBW;
        private Label label9;
        private Label lblLastBackupDate;
        private Panel pnlRestoreTb;
        private Panel pnlBackupTb;
        private Panel pnlSupportTb;
        private Label label10;
        private Label label1;
        private ImageList imgRestoreLocal;
        private ImageList imgRestoreOnline;
        private LinkLabel lnkSupportChatLink;
        private LinkLabel lnkSupportFaqLink;
        private LinkLabel lnkSupportKnowledgebaseLink;
        private LinkLabel lnkSupportSubmitTicketLink;
        private LinkLabel lnkSupportHelpVideosLink;
        private TabPage tabPage1;
        private Panel pnlRestore;
        private PictureBox pbImage;
        private ImageList imgBackupTab;
        private ImageList imgRestoreTab;
        private Panel pnlBackup;
        private ImageList imgClassicView;
        private SButton btnRunOnlineBackup;
        private ImageList imgRunNow;
        private SButton btnRunLocalBackup;
        private SButton btnRunOBW;
        private ImageList imgConfigureBackup;
        private SButton btnRunLBW;
        private ImageList imgUpgradeNow;
        private SButton btnUpgradeNow;

        public FrmNewWizardHomePage()
        {
            this.InitializeComponent();
            // Double buffering and redraw on resize cut flicker when panels are raised over the
            // large background picture.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.OptimizedDoubleBuffer, true);

            // Goes through the property rather than the field so the backup tab's images and
            // stacking order are applied at startup; the field already defaults to backup, so
            // assigning the field alone would change no visuals.
            this.ActiveTab = FrmNewWizardHomePage.HomeTabs.backup;

            this.lblUsedSpace.Text = "Calculating...";
            this.lblAvailableSpace.Text = Global.Account.AccountSize.ToSizeString();
            this.lblExpirationDate.Text = Global.Account.ExpirationDate.ToShortDateString();
            // DateTime.MinValue is taken to mean no backup has been recorded, and "Unknown" is
            // shown instead of the minimum date.
            this.lblLastBackupDate.Text = Global.Account.LastBackupTime != DateTime.MinValue ? Global.Account.LastBackupTime.ToShortDateString() : "Unknown";
            // The account holds the used space the server reported at sign-in.
            this.lblUsedSpace.Text = Global.Account.UsedSpace.ToSizeString();
        }


        /// <summary>
        /// The three content panels share one location and size (8,121 and 427x211), so which one
        /// shows depends only on stacking order: BringToFront on the chosen panel places it above
        /// the other two. Each case sets the chosen tab's image to "active" and the other two to
        /// "normal". It then raises that tab's picture and its strip panel and sends the other
        /// strips back.
        /// </summary>
        private FrmNewWizardHomePage.HomeTabs ActiveTab
        {
            get { return activeTab; }
            set
            {
                switch (value)
                {
                    case FrmNewWizardHomePage.HomeTabs.backup:
                        this.btnBackupTb.Image = this.imgBackupTab.Images[ImageKeys.active.ToString()];
                        this.btnRestoreTb.Image = this.imgRestoreTab.Images[ImageKeys.normal.ToString()];
                        this.btnSupportTb.Image = this.imgSupportTab.Images[ImageKeys.normal.ToString()];

                        // The strip panel is raised after the tab picture, so where the two
                        // overlap (strip at y 108, picture down to y 113) the strip stays on top.
                        this.pnlBackup.BringToFront();
                        this.btnBackupTb.BringToFront();
                        this.pnlBackupTb.BringToFront();
                        this.pnlRestoreTb.SendToBack();
                        this.pnlSupportTb.SendToBack();
                        break;
                    case FrmNewWizardHomePage.HomeTabs.restore:
                        this.btnBackupTb.Image = this.imgBackupTab.Images[ImageKeys.normal.ToString()];
                        this.btnRestoreTb.Image = this.imgRestoreTab.Images[ImageKeys.active.ToString()];
                        this.btnSupportTb.Image = this.imgSupportTab.Images[ImageKeys.normal.ToString()];
                        
                        this.pnlBackupTb.SendToBack();
                        this.pnlRestore.BringToFront();
                        this.btnRestoreTb.BringToFront();
                        this.pnlRestoreTb.BringToFront();
                        this.pnlSupportTb.SendToBack();
                        break; ;
                    case FrmNewWizardHomePage.HomeTabs.support:
                        this.btnBackupTb.Image = this.imgBackupTab.Images[ImageKeys.normal.ToString()];
                        this.btnRestoreTb.Image = this.imgRestoreTab.Images[ImageKeys.normal.ToString()];
                        this.btnSupportTb.Image = this.imgSupportTab.Images[ImageKeys.active.ToString()];

                        this.pnlBackupTb.SendToBack();
                        this.pnlRestoreTb.SendToBack();
                        this.pnlSupport.BringToFront();
                        this.btnSupportTb.BringToFront();
                        this.pnlSupportTb.BringToFront();
                        break;
                }

                // Stored after the visuals change; the hover handlers compare against this value
                // to pick hot, active or normal art.
                this.activeTab = value;
            }
        }

        /// <summary>
        /// Load all local backup schedules.
        /// </summary>
        private void LoadLocalBackupSchedules()
        {
            // This runs on every Backup Now click, so clearing first keeps items from piling up
            // and drops tasks that no longer exist.
            mnuRunLBW.Items.Clear();

            // Adds one menu item for each task that TaskService.GetTasksLocalBackup returns, named
            // after the task and carrying the Task object in Tag.
            foreach (Task task in TaskService.GetTasksLocalBackup())
            {
                ToolStripMenuItem mnuTask = new ToolStripMenuItem(task.Name) { Tag = task };
                // The handler reads the task back from the sender's Tag, so each item runs its own
                // task.
                mnuTask.Click += (sender, e) => ((Task)((ToolStripMenuItem)sender).Tag).Run();
                mnuRunLBW.Items.Add(mnuTask);
            }
        }

        private void FrmNewWizardHomePage_FormClosing(object sender, FormClosingEventArgs e)
        {
            // BaseFormClosing's result decides whether closing is cancelled; true keeps the form
            // open.
            e.Cancel = this.BaseFormClosing();
        }

        private void btnRunOnlineBackup_Click(object sender, EventArgs e)
        {
            // If the account already has an online backup set, an online backup starts at once; if
            // not, the online backup wizard opens so a set can be created first.
            if (new BackupsetRepository().HasBackupset(Global.Account.Login, BackupOption.IsOnlineBackup))
                BackupScheduler.StartOnlineBackup(Global.Account.Credentials, false);
            else
                this.RunOnlineBackupWizard();

        }

        private void btnRunOBW_Click(object sender, EventArgs e)
        {
            this.RunOnlineBackupWizard();
        }

        private void btnRunLBW_Click(object sender, EventArgs e)
        {
            this.RunLocalBackupWizard();
        }

        private void btnUpgradeNow_Click(object sender, EventArgs e)
        {
            this.OpenUpgradeAccount();
        }

        private void btnBackupTb_Click(object sender, EventArgs e)
        {
            this.ActiveTab = FrmNewWizardHomePage.HomeTabs.backup;       
        }

        private void btnRestoreTb_Click(object sender, EventArgs e)
        {
            this.ActiveTab = FrmNewWizardHomePage.HomeTabs.restore;
        }

        private void btnBackupTb_MouseEnter(object sender, EventArgs e)
        {
            PictureBox pb = sender as PictureBox;

            // Hot art appears only when the hovered box is not the active tab. With restore
            // active, "BTNBACKUPTB" does not contain "RESTORE", so the backup tab goes hot; with
            // backup active it keeps its active image.
            if (!pb.Name.ToUpper().Contains(this.ActiveTab.ToString().ToUpper()))
            {
                pb.Image = this.imgBackupTab.Images[ImageKeys.hot.ToString()];
            }
        }

        private void btnBackupTb_MouseLeave(object sender, EventArgs e)
        {
            PictureBox pb = sender as PictureBox;

            // On leave the image goes back to active for the current tab and to normal for any
            // other tab, undoing the hot state set on enter.
            if (pb.Name.ToUpper().Contains(this.ActiveTab.ToString().ToUpper()))
            {
                pb.Image = this.imgBackupTab.Images[ImageKeys.active.ToString()]; ;
            }
            else
            {
                pb.Image = this.imgBackupTab.Images[ImageKeys.normal.ToString()];
            }
        }

        private void btnRestoreTb_MouseEnter(object sender, EventArgs e)
        {
            PictureBox pb = sender as PictureBox;
            // Hovering the restore tab also puts its description in the promo label; the matching
            // leave handler resets it.
            this.lblPromo.Text = Resources.WizardsHome_RestoreDescription;

            if (!pb.Name.ToUpper().Contains(this.ActiveTab.ToString().ToUpper()))
            {
                pb.Image = this.imgRestoreTab.Images[ImageKeys.hot.ToString()];
            }
        }

        private void btnRestoreTb_MouseLeave(object sender, EventArgs e)
        {
            PictureBox pb = sender as PictureBox;
            // WelcomeTitleSecondRow, formatted with the application name, is the default promo
            // text that every leave handler writes back.
            this.lblPromo.Text = string.Format(Resources.WelcomeTitleSecondRow, ApplicationSettings.ApplicationName);

            if (pb.Name.ToUpper().Contains(this.ActiveTab.ToString().ToUpper()))
            {
                pb.Image = this.imgRestoreTab.Images[ImageKeys.active.ToString()];
            }
            else
            {

                pb.Image = this.imgRestoreTab.Images[ImageKeys.normal.ToString()];
            }
        }

        private void miClassicView_Click(object sender, EventArgs e)
        {
            // The flag is set before Close() so it is already true while the form closes and after
            // it has closed.
            this.GoToClassicView = true;
            this.Close();
        }

        private void miLogout_Click(object sender, EventArgs e)
        {
            this.Logout();
        }

        private void btnMenu_Click(object sender, EventArgs e)
        {
            // Offset (0, Height) relative to the button puts the menu's top-left corner at the
            // button's bottom-left, so it drops down under the button.
            this.mnuMenu.Show((sender as Control), 0, (sender as Control).Height);
        }

        private void miOptions_Click(object sender, EventArgs e)
        {
            this.ShowOptions();
        }

        private void lnkWebPortal_Click(object sender, EventArgs e)
        {
            this.OpenMyAccount();
        }

        private void btnRunORW_Click(object sender, EventArgs e)
        {
            this.RunOnlineRecoveryWizard();
        }

        private void btnRunLRW_Click(object sender, EventArgs e)
        {
            this.RunLocalRecoveryWizard();
        }

        private void btnSupportTb_MouseEnter(object sender, EventArgs e)
        {
            PictureBox pb = sender as PictureBox;
            this.lblPromo.Text = string.Format(Resources.WizardsHome_SupportDescription,ApplicationSettings.ApplicationName);

            if (!pb.Name.ToUpper().Contains(this.ActiveTab.ToString().ToUpper()))
            {
                pb.Image = this.imgSupportTab.Images[ImageKeys.hot.ToString()];
            }
        }

        private void btnSupportTb_MouseLeave(object sender, EventArgs e)
        {
            PictureBox pb = sender as PictureBox;
            this.lblPromo.Text = string.Format(Resources.WelcomeTitleSecondRow, ApplicationSettings.ApplicationName);

            if (pb.Name.ToUpper().Contains(this.ActiveTab.ToString().ToUpper()))
            {
                pb.Image = this.imgSupportTab.Images[ImageKeys.active.ToString()];
            }
            else
            {

                pb.Image = this.imgSupportTab.Images[ImageKeys.normal.ToString()];
            }
        }

        private void btnSupportTb_Click(object sender, EventArgs e)
        {
            // Selects the support tab through the property, so images, panel and strip change
            // together.
            this.ActiveTab = FrmNewWizardHomePage.HomeTabs.support;
        }

        private void btnRunLocalBackup_Click(object sender, EventArgs e)
        {
            this.LoadLocalBackupSchedules();

            // Uses the freshly built menu: exactly one schedule runs at once through PerformClick,
            // the same path as a menu click. Two or more show the menu under the button. None
            // opens the local backup wizard so a schedule can be set up.
            if (this.mnuRunLBW.Items.Count == 1)
                this.mnuRunLBW.Items[0].PerformClick();
            else if (this.mnuRunLBW.Items.Count > 1)
                this.mnuRunLBW.Show((sender as Control), 0, (sender as Control).Height);
            else
                this.RunLocalBackupWizard();
        }
        private void lnkSupportChatLink_Click(object sender, EventArgs e)
        {
            // Each support link passes a URL from ApplicationSettings to
            // ProcessManager.RunProcess; the five handlers differ only in which setting they read.
            ProcessManager.RunProcess(ApplicationSettings.UrlSupportChatLink);
        }

        private void lnkSupportFaqLink_Click(object sender, EventArgs e)
        {
            ProcessManager.RunProcess(ApplicationSettings.UrlSupportFaqLink);
        }

        private void lnkSupportKnowledgebaseLink_Click(object sender, EventArgs e)
        {
            ProcessManager.RunProcess(ApplicationSettings.UrlSupportKnowledgebaseLink);
        }

        private void lnkSupportSubmitTicketLink_Click(object sender, EventArgs e)
        {
            ProcessManager.RunProcess(ApplicationSettings.UrlSupportSubmitTicketLink);
        }

        private void lnkSupportHelpVideosLink_Click(object sender, EventArgs e)
        {
            ProcessManager.RunProcess(ApplicationSettings.UrlSupportHelpVideosLink);
        }

        #region Mouse Enter / Leave

        /// <summary>
        /// One MouseEnter handler serves the action buttons and the web portal link, and picks the
        /// text by comparing the sender's identity; any other sender gets the default welcome text.
        /// </summary>
        private void HintControl_MouseEnter(object sender, EventArgs e)
        {
            if (sender == this.btnRunOBW)
            {
                this.lblPromo.Text = Resources.WizardsHome_BackupManage;
            }
            else if (sender == this.btnRunLBW)
            {
                this.lblPromo.Text = Resources.WizardsHome_LocalBackupSetup;
            }
            else if (sender == this.btnRunORW)
            {
                this.lblPromo.Text = Resources.WizardsHome_RecoverDescription;
            }
            else if (sender == this.btnRunLRW)
            {
                this.lblPromo.Text = Resources.WizardsHome_LocalRecoverDescription;
            }
            else if (sender == this.lnkWebPortal)
            {
                // Only the web portal hint is formatted with the application name; the other hints
                // are used as stored.
                this.lblPromo.Text = string.Format(Resources.WizardsHome_WebPortalDescription, ApplicationSettings.ApplicationName);
            }
            else if (sender == this.btnRunOnlineBackup)
            {
                this.lblPromo.Text = Resources.WizardsHome_OnlineBackupNow;
            }
            else if (sender == this.btnRunLocalBackup)
            {
                this.lblPromo.Text = Resources.WizardsHome_LocalBackupNow;
            }
            else
            {

                this.lblPromo.Text = string.Format(Resources.WelcomeTitleSecondRow, ApplicationSettings.ApplicationName);
            }
        }

        private void HintControl_MouseLeave(object sender, EventArgs e)
        {
            // Leave always writes back the default text, whatever control is left, so hovering
            // straight from one hint control to another still shows the right text once the new
            // control's enter handler runs.
            this.lblPromo.Text = string.Format(Resources.WelcomeTitleSecondRow, ApplicationSettings.ApplicationName);
        }

        #endregion

        private void FrmNewWizardHomePage_Load(object sender, EventArgs e)
        {
            // When LocalBackupFile is set, the local recovery wizard opens as the form loads,
            // before the user touches any tab.
            if (!string.IsNullOrEmpty(this.LocalBackupFile))
                this.RunLocalRecoveryWizard();
        }

        #region Component design

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The image lists and context menus were created with this.components, so disposing
            // the container also disposes them.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // The base Dispose also disposes the form's child controls.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmNewWizardHomePage));
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.imgClassicView = new System.Windows.Forms.ImageList(this.components);
            this.pnlRestore = new System.Windows.Forms.Panel();
            this.label10 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnRunLRW = new DorbeVex.Client.Library.UI.Controls.SButton();
            this.imgRestoreLocal = new System.Windows.Forms.ImageList(this.components);
            this.btnRunORW = new DorbeVex.Client.Library.UI.Controls.SButton();
            this.imgRestoreOnline = new System.Windows.Forms.ImageList(this.components);
            this.label7 = new System.Windows.Forms.Label();
            this.imgConfigureBackup = new System.Windows.Forms.ImageList(this.components);
            this.pnlBackup = new System.Windows.Forms.Panel();
            this.btnRunLBW = new DorbeVex.Client.Library.UI.Controls.SButton();
            this.btnRunLocalBackup = new DorbeVex.Client.Library.UI.Controls.SButton();
            this.imgRunNow = new System.Windows.Forms.ImageList(this.components);
            this.btnRunOBW = new DorbeVex.Client.Library.UI.Controls.SButton();
            this.label5 = new System.Windows.Forms.Label();
            this.btnRunOnlineBackup = new DorbeVex.Client.Library.UI.Controls.SButton();
            this.pbImage = new System.Windows.Forms.PictureBox();
            this.pnlSupport = new System.Windows.Forms.Panel();
            this.lnkSupportHelpVideosLink = new System.Windows.Forms.LinkLabel();
            this.lnkSupportSubmitTicketLink = new System.Windows.Forms.LinkLabel();
            this.lnkSupportKnowledgebaseLink = new System.Windows.Forms.LinkLabel();
            this.lnkSupportFaqLink = new System.Windows.Forms.LinkLabel();
            this.lnkSupportChatLink = new System.Windows.Forms.LinkLabel();
            this.label8 = new System.Windows.Forms.Label();
            this.btnBackupTb = new System.Windows.Forms.PictureBox();
            this.btnMenu = new DorbeVex.Client.Library.UI.Controls.SButton();
            this.mnuMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miClassicView = new System.Windows.Forms.ToolStripMenuItem();
            this.miOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.miLogout = new System.Windows.Forms.ToolStripMenuItem();
            this.imgMenu = new System.Windows.Forms.ImageList(this.components);
            this.btnUpgradeNow = new DorbeVex.Client.Library.UI.Controls.SButton();
            this.imgUpgradeNow = new System.Windows.Forms.ImageList(this.components);
            this.lblPromo = new System.Windows.Forms.Label();
            this.lblWelcome = new System.Windows.Forms.Label();
            this.lblUsedSpace = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lnkWebPortal = new System.Windows.Forms.LinkLabel();
            this.lblExpirationDate = new System.Windows.Forms.Label();
            this.lblAvailableSpace = new System.Windows.Forms.Label();
            this.lblLastBackupDate = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.imgRestoreTab = new System.Windows.Forms.ImageList(this.components);
            this.imgBackupTab = new System.Windows.Forms.ImageList(this.components);
            this.btnRestoreTb = new System.Windows.Forms.PictureBox();
            this.btnSupportTb = new System.Windows.Forms.PictureBox();
            this.imgSupportTab = new System.Windows.Forms.ImageList(this.components);
            this.mnuRunLBW = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.pnlRestoreTb = new System.Windows.Forms.Panel();
            this.pnlBackupTb = new System.Windows.Forms.Panel();
            this.pnlSupportTb = new System.Windows.Forms.Panel();
            this.pnlRestore.SuspendLayout();
            this.pnlBackup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
            this.pbImage.SuspendLayout();
            this.pnlSupport.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnBackupTb)).BeginInit();
            this.mnuMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnRestoreTb)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSupportTb)).BeginInit();
            this.SuspendLayout();
            // 
            // tabPage1
            // 
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(554, 154);
            this.tabPage1.TabIndex = 2;
            this.tabPage1.Text = "Support";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // imgClassicView
            // 
            this.imgClassicView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgClassicView.ImageStream")));
            this.imgClassicView.TransparentColor = System.Drawing.Color.Transparent;
            this.imgClassicView.Images.SetKeyName(0, "hover");
            this.imgClassicView.Images.SetKeyName(1, "normal");
            // 
            // pnlRestore
            // 
            this.pnlRestore.BackColor = System.Drawing.Color.Transparent;
            this.pnlRestore.Controls.Add(this.label10);
            this.pnlRestore.Controls.Add(this.label1);
            this.pnlRestore.Controls.Add(this.btnRunLRW);
            this.pnlRestore.Controls.Add(this.btnRunORW);
            this.pnlRestore.Controls.Add(this.label7);
            this.pnlRestore.Location = new System.Drawing.Point(8, 121);
            this.pnlRestore.Name = "pnlRestore";
            this.pnlRestore.Size = new System.Drawing.Size(427, 211);
            this.pnlRestore.TabIndex = 9;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label10.ForeColor = System.Drawing.Color.DimGray;
            this.label10.Location = new System.Drawing.Point(211, 137);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(177, 14);
            this.label10.TabIndex = 23;
            this.label10.Text = "Restore from my local drive backup";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label1.ForeColor = System.Drawing.Color.DimGray;
            this.label1.Location = new System.Drawing.Point(210, 83);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(139, 14);
            this.label1.TabIndex = 22;
            this.label1.Text = "Restore from online backup";
            // 
            // btnRunLRW
            // 
            this.btnRunLRW.BackColor = System.Drawing.Color.Transparent;
            this.btnRunLRW.CornerRadius = 4;
            this.btnRunLRW.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnRunLRW.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.btnRunLRW.ForeColor = System.Drawing.Color.Black;
            this.btnRunLRW.ImageIndex = 0;
            this.btnRunLRW.ImageIndexHot = 1;
            this.btnRunLRW.ImageList = this.imgRestoreLocal;
            this.btnRunLRW.Location = new System.Drawing.Point(51, 126);
            this.btnRunLRW.Name = "btnRunLRW";
            this.btnRunLRW.RoundCorners = DorbeVex.Client.Library.UI.Controls.Corners.All;
            this.btnRunLRW.Size = new System.Drawing.Size(155, 34);
            this.btnRunLRW.TabIndex = 20;
            this.btnRunLRW.Text = "         Local Restore";
            this.btnRunLRW.TextShadowColor = System.Drawing.Color.White;
            this.btnRunLRW.Click += new System.EventHandler(this.btnRunLRW_Click);
            this.btnRunLRW.MouseEnter += new System.EventHandler(this.HintControl_MouseEnter);
            this.btnRunLRW.MouseLeave += new System.EventHandler(this.HintControl_MouseLeave);
            // 
            // imgRestoreLocal
            // 
            this.imgRestoreLocal.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgRestoreLocal.ImageStream")));
            this.imgRestoreLocal.TransparentColor = System.Drawing.Color.Transparent;
            this.imgRestoreLocal.Images.SetKeyName(0, "normal");
            this.imgRestoreLocal.Images.SetKeyName(1, "hot");
            // 
            // btnRunORW
            // 
            this.btnRunORW.BackColor = System.Drawing.Color.Transparent;
            this.btnRunORW.CornerRadius = 4;
            this.btnRunORW.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnRunORW.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.btnRunORW.ForeColor = System.Drawing.Color.Black;
            this.btnRunORW.ImageIndex = 0;
            this.btnRunORW.ImageIndexHot = 1;
            this.btnRunORW.ImageList = this.imgRestoreOnline;
            this.btnRunORW.Location = new System.Drawing.Point(51, 72);
            this.btnRunORW.Name = "btnRunORW";
            this.btnRunORW.RoundCorners = DorbeVex.Client.Library.UI.Controls.Corners.All;
            this.btnRunORW.Size = new System.Drawing.Size(155, 34);
            this.btnRunORW.TabIndex = 19;
            this.btnRunORW.Text = "          Online Restore";
            this.btnRunORW.TextShadowColor = System.Drawing.Color.White;
            this.btnRunORW.Click += new System.EventHandler(this.btnRunORW_Click);
            this.btnRunORW.MouseEnter += new System.EventHandler(this.HintControl_MouseEnter);
            this.btnRunORW.MouseLeave += new System.EventHandler(this.HintControl_MouseLeave);
            // 
            // imgRestoreOnline
            // 
            this.imgRestoreOnline.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgRestoreOnline.ImageStream")));
            this.imgRestoreOnline.TransparentColor = System.Drawing.Color.Transparent;
            this.imgRestoreOnline.Images.SetKeyName(0, "normal");
            this.imgRestoreOnline.Images.SetKeyName(1, "hot");
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.Font = new System.Drawing.Font("Arial", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.label7.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(117)))), ((int)(((byte)(130)))));
            this.label7.Location = new System.Drawing.Point(48, 26);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(127, 18);
            this.label7.TabIndex = 21;
            this.label7.Text = "Restore My Files";
            // 
            // imgConfigureBackup
            // 
            this.imgConfigureBackup.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgConfigureBackup.ImageStream")));
            this.imgConfigureBackup.TransparentColor = System.Drawing.Color.Transparent;
            this.imgConfigureBackup.Images.SetKeyName(0, "configure-online-normal.png");
            this.imgConfigureBackup.Images.SetKeyName(1, "configure-online-hot.png");
            this.imgConfigureBackup.Images.SetKeyName(2, "configure-local-normal.png");
            this.imgConfigureBackup.Images.SetKeyName(3, "configure-local-hot.png");
            // 
            // pnlBackup
            // 
            this.pnlBackup.BackColor = System.Drawing.Color.Transparent;
            this.pnlBackup.Controls.Add(this.btnRunLBW);
            this.pnlBackup.Controls.Add(this.btnRunLocalBackup);
            this.pnlBackup.Controls.Add(this.btnRunOBW);
            this.pnlBackup.Controls.Add(this.label5);
            this.pnlBackup.Controls.Add(this.btnRunOnlineBackup);
            this.pnlBackup.Location = new System.Drawing.Point(8, 121);
            this.pnlBackup.Name = "pnlBackup";
            this.pnlBackup.Size = new System.Drawing.Size(427, 211);
            this.pnlBackup.TabIndex = 13;
            // 
            // btnRunLBW
            // 
            this.btnRunLBW.BackColor = System.Drawing.Color.Transparent;
            this.btnRunLBW.CornerRadius = 4;
            this.btnRunLBW.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnRunLBW.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.btnRunLBW.ForeColor = System.Drawing.Color.Black;
            this.btnRunLBW.ImageIndex = 2;
            this.btnRunLBW.ImageIndexHot = 3;
            this.btnRunLBW.ImageList = this.imgConfigureBackup;
            this.btnRunLBW.Location = new System.Drawing.Point(52, 126);
            this.btnRunLBW.Name = "btnRunLBW";
            this.btnRunLBW.RoundCorners = DorbeVex.Client.Library.UI.Controls.Corners.All;
            this.btnRunLBW.Size = new System.Drawing.Size(189, 34);
            this.btnRunLBW.TabIndex = 14;
            this.btnRunLBW.Text = "        Setup Local Backup";
            this.btnRunLBW.TextShadowColor = System.Drawing.Color.White;
            this.btnRunLBW.Click += new System.EventHandler(this.btnRunLBW_Click);
            this.btnRunLBW.MouseEnter += new System.EventHandler(this.HintControl_MouseEnter);
            this.btnRunLBW.MouseLeave += new System.EventHandler(this.HintControl_MouseLeave);
            // 
            // btnRunLocalBackup
            // 
            this.btnRunLocalBackup.BackColor = System.Drawing.Color.Transparent;
            this.btnRunLocalBackup.CornerRadius = 4;
            this.btnRunLocalBackup.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnRunLocalBackup.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.btnRunLocalBackup.ForeColor = System.Drawing.Color.Black;
            this.btnRunLocalBackup.ImageIndex = 0;
            this.btnRunLocalBackup.ImageIndexHot = 1;
            this.btnRunLocalBackup.ImageList = this.imgRunNow;
            this.btnRunLocalBackup.Location = new System.Drawing.Point(256, 126);
            this.btnRunLocalBackup.Name = "btnRunLocalBackup";
            this.btnRunLocalBackup.RoundCorners = DorbeVex.Client.Library.UI.Controls.Corners.All;
            this.btnRunLocalBackup.Size = new System.Drawing.Size(119, 34);
            this.btnRunLocalBackup.TabIndex = 12;
            this.btnRunLocalBackup.Text = "      Backup Now";
            this.btnRunLocalBackup.TextShadowColor = System.Drawing.Color.White;
            this.btnRunLocalBackup.Click += new System.EventHandler(this.btnRunLocalBackup_Click);
            this.btnRunLocalBackup.MouseEnter += new System.EventHandler(this.HintControl_MouseEnter);
            this.btnRunLocalBackup.MouseLeave += new System.EventHandler(this.HintControl_MouseLeave);
            // 
            // imgRunNow
            // 
            this.imgRunNow.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgRunNow.ImageStream")));
            this.imgRunNow.TransparentColor = System.Drawing.Color.Transparent;
            this.imgRunNow.Images.SetKeyName(0, "run-now-normal.png");
            this.imgRunNow.Images.SetKeyName(1, "run-now-hot.png");
            // 
            // btnRunOBW
            // 
            this.btnRunOBW.BackColor = System.Drawing.Color.Transparent;
            this.btnRunOBW.CornerRadius = 4;
            this.btnRunOBW.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnRunOBW.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.btnRunOBW.ForeColor = System.Drawing.Color.Black;
            this.btnRunOBW.ImageIndex = 0;
            this.btnRunOBW.ImageIndexHot = 1;
            this.btnRunOBW.ImageList = this.imgConfigureBackup;
            this.btnRunOBW.Location = new System.Drawing.Point(52, 72);
            this.btnRunOBW.Name = "btnRunOBW";
            this.btnRunOBW.RoundCorners = DorbeVex.Client.Library.UI.Controls.Corners.All;
            this.btnRunOBW.Size = new System.Drawing.Size(189, 34);
            this.btnRunOBW.TabIndex = 13;
            this.btnRunOBW.Text = "          Setup Online Backup";
            this.btnRunOBW.TextShadowColor = System.Drawing.Color.White;
            this.btnRunOBW.Click += new System.EventHandler(this.btnRunOBW_Click);
            this.btnRunOBW.MouseEnter += new System.EventHandler(this.HintControl_MouseEnter);
            this.btnRunOBW.MouseLeave += new System.EventHandler(this.HintControl_MouseLeave);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Font = new System.Drawing.Font("Arial", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.label5.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(117)))), ((int)(((byte)(130)))));
            this.label5.Location = new System.Drawing.Point(48, 26);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(90, 18);
            this.label5.TabIndex = 18;
            this.label5.Text = "Get Started";
            // 
            // btnRunOnlineBackup
            // 
            this.btnRunOnlineBackup.BackColor = System.Drawing.Color.Transparent;
            this.btnRunOnlineBackup.CornerRadius = 4;
            this.btnRunOnlineBackup.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnRunOnlineBackup.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.btnRunOnlineBackup.ForeColor = System.Drawing.Color.Black;
            this.btnRunOnlineBackup.ImageIndex = 0;
            this.btnRunOnlineBackup.ImageIndexHot = 1;
            this.btnRunOnlineBackup.ImageList = this.imgRunNow;
            this.btnRunOnlineBackup.Location = new System.Drawing.Point(256, 72);
            this.btnRunOnlineBackup.Name = "btnRunOnlineBackup";
            this.btnRunOnlineBackup.RoundCorners = DorbeVex.Client.Library.UI.Controls.Corners.All;
            this.btnRunOnlineBackup.Size = new System.Drawing.Size(119, 34);
            this.btnRunOnlineBackup.TabIndex = 11;
            this.btnRunOnlineBackup.Text = "      Backup Now";
            this.btnRunOnlineBackup.TextShadowColor = System.Drawing.Color.White;
            this.btnRunOnlineBackup.Click += new System.EventHandler(this.btnRunOnlineBackup_Click);
            this.btnRunOnlineBackup.MouseEnter += new System.EventHandler(this.HintControl_MouseEnter);
            this.btnRunOnlineBackup.MouseLeave += new System.EventHandler(this.HintControl_MouseLeave);
            // 
            // pbImage
            // 
            this.pbImage.Controls.Add(this.pnlRestore);
            this.pbImage.Controls.Add(this.pnlBackup);
            this.pbImage.Controls.Add(this.pnlSupport);
            this.pbImage.Controls.Add(this.btnBackupTb);
            this.pbImage.Controls.Add(this.btnMenu);
            this.pbImage.Controls.Add(this.btnUpgradeNow);
            this.pbImage.Controls.Add(this.lblPromo);
            this.pbImage.Controls.Add(this.lblWelcome);
            this.pbImage.Controls.Add(this.lblUsedSpace);
            this.pbImage.Controls.Add(this.label2);
            this.pbImage.Controls.Add(this.lnkWebPortal);
            this.pbImage.Controls.Add(this.lblExpirationDate);
            this.pbImage.Controls.Add(this.lblAvailableSpace);
            this.pbImage.Controls.Add(this.lblLastBackupDate);
            this.pbImage.Controls.Add(this.label4);
            this.pbImage.Controls.Add(this.label3);
            this.pbImage.Controls.Add(this.label6);
            this.pbImage.Controls.Add(this.label9);
            this.pbImage.ErrorImage = null;
            this.pbImage.Image = ((System.Drawing.Image)(resources.GetObject("pbImage.Image")));
            this.pbImage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pbImage.InitialImage = null;
            this.pbImage.Location = new System.Drawing.Point(0, 0);
            this.pbImage.Name = "pbImage";
            this.pbImage.Size = new System.Drawing.Size(725, 437);
            this.pbImage.TabIndex = 11;
            this.pbImage.TabStop = false;
            // 
            // pnlSupport
            // 
            this.pnlSupport.BackColor = System.Drawing.Color.Transparent;
            this.pnlSupport.Controls.Add(this.lnkSupportHelpVideosLink);
            this.pnlSupport.Controls.Add(this.lnkSupportSubmitTicketLink);
            this.pnlSupport.Controls.Add(this.lnkSupportKnowledgebaseLink);
            this.pnlSupport.Controls.Add(this.lnkSupportFaqLink);
            this.pnlSupport.Controls.Add(this.lnkSupportChatLink);
            this.pnlSupport.Controls.Add(this.label8);
            this.pnlSupport.Location = new System.Drawing.Point(8, 121);
            this.pnlSupport.Name = "pnlSupport";
            this.pnlSupport.Size = new System.Drawing.Size(427, 211);
            this.pnlSupport.TabIndex = 32;
            // 
            // lnkSupportHelpVideosLink
            // 
            this.lnkSupportHelpVideosLink.AutoSize = true;
            this.lnkSupportHelpVideosLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(27)))), ((int)(((byte)(110)))), ((int)(((byte)(171)))));
            this.lnkSupportHelpVideosLink.Location = new System.Drawing.Point(50, 150);
            this.lnkSupportHelpVideosLink.Name = "lnkSupportHelpVideosLink";
            this.lnkSupportHelpVideosLink.Size = new System.Drawing.Size(114, 13);
            this.lnkSupportHelpVideosLink.TabIndex = 26;
            this.lnkSupportHelpVideosLink.TabStop = true;
            this.lnkSupportHelpVideosLink.Text = "Watch our help videos";
            this.lnkSupportHelpVideosLink.Click += new System.EventHandler(this.lnkSupportHelpVideosLink_Click);
            // 
            // lnkSupportSubmitTicketLink
            // 
            this.lnkSupportSubmitTicketLink.AutoSize = true;
            this.lnkSupportSubmitTicketLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(27)))), ((int)(((byte)(110)))), ((int)(((byte)(171)))));
            this.lnkSupportSubmitTicketLink.Location = new System.Drawing.Point(50, 128);
            this.lnkSupportSubmitTicketLink.Name = "lnkSupportSubmitTicketLink";
            this.lnkSupportSubmitTicketLink.Size = new System.Drawing.Size(117, 13);
            this.lnkSupportSubmitTicketLink.TabIndex = 25;
            this.lnkSupportSubmitTicketLink.TabStop = true;
            this.lnkSupportSubmitTicketLink.Text = "Submit a support ticket";
            this.lnkSupportSubmitTicketLink.Click += new System.EventHandler(this.lnkSupportSubmitTicketLink_Click);
            // 
            // lnkSupportKnowledgebaseLink
            // 
            this.lnkSupportKnowledgebaseLink.AutoSize = true;
            this.lnkSupportKnowledgebaseLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(27)))), ((int)(((byte)(110)))), ((int)(((byte)(171)))));
            this.lnkSupportKnowledgebaseLink.Location = new System.Drawing.Point(50, 106);
            this.lnkSupportKnowledgebaseLink.Name = "lnkSupportKnowledgebaseLink";
            this.lnkSupportKnowledgebaseLink.Size = new System.Drawing.Size(138, 13);
            this.lnkSupportKnowledgebaseLink.TabIndex = 24;
            this.lnkSupportKnowledgebaseLink.TabStop = true;
            this.lnkSupportKnowledgebaseLink.Text = "Browse the knowledgebase";
            this.lnkSupportKnowledgebaseLink.Click += new System.EventHandler(this.lnkSupportKnowledgebaseLink_Click);
            // 
            // lnkSupportFaqLink
            // 
            this.lnkSupportFaqLink.AutoSize = true;
            this.lnkSupportFaqLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(27)))), ((int)(((byte)(110)))), ((int)(((byte)(171)))));
            this.lnkSupportFaqLink.Location = new System.Drawing.Point(50, 84);
            this.lnkSupportFaqLink.Name = "lnkSupportFaqLink";
            this.lnkSupportFaqLink.Size = new System.Drawing.Size(109, 13);
            this.lnkSupportFaqLink.TabIndex = 23;
            this.lnkSupportFaqLink.TabStop = true;
            this.lnkSupportFaqLink.Text = "Read our FAQ guides";
            this.lnkSupportFaqLink.Click += new System.EventHandler(this.lnkSupportFaqLink_Click);
            // 
            // lnkSupportChatLink
            // 
            this.lnkSupportChatLink.AutoSize = true;
            this.lnkSupportChatLink.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(27)))), ((int)(((byte)(110)))), ((int)(((byte)(171)))));
            this.lnkSupportChatLink.Location = new System.Drawing.Point(50, 62);
            this.lnkSupportChatLink.Name = "lnkSupportChatLink";
            this.lnkSupportChatLink.Size = new System.Drawing.Size(199, 13);
            this.lnkSupportChatLink.TabIndex = 22;
            this.lnkSupportChatLink.TabStop = true;
            this.lnkSupportChatLink.Text = "Chat with a support operator (24/7 m-f)";
            this.lnkSupportChatLink.Click += new System.EventHandler(this.lnkSupportChatLink_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.BackColor = System.Drawing.Color.Transparent;
            this.label8.Font = new System.Drawing.Font("Arial", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.label8.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(117)))), ((int)(((byte)(130)))));
            this.label8.Location = new System.Drawing.Point(48, 26);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(65, 18);
            this.label8.TabIndex = 21;
            this.label8.Text = "Support";
            // 
            // btnBackupTb
            // 
            this.btnBackupTb.BackColor = System.Drawing.Color.Transparent;
            this.btnBackupTb.Image = ((System.Drawing.Image)(resources.GetObject("btnBackupTb.Image")));
            this.btnBackupTb.Location = new System.Drawing.Point(25, 65);
            this.btnBackupTb.Name = "btnBackupTb";
            this.btnBackupTb.Size = new System.Drawing.Size(125, 48);
            this.btnBackupTb.TabIndex = 16;
            this.btnBackupTb.TabStop = false;
            this.btnBackupTb.Click += new System.EventHandler(this.btnBackupTb_Click);
            this.btnBackupTb.MouseEnter += new System.EventHandler(this.btnBackupTb_MouseEnter);
            this.btnBackupTb.MouseLeave += new System.EventHandler(this.btnBackupTb_MouseLeave);
            // 
            // btnMenu
            // 
            this.btnMenu.BackColor = System.Drawing.Color.Transparent;
            this.btnMenu.ContextMenuStrip = this.mnuMenu;
            this.btnMenu.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.btnMenu.ImageIndex = 0;
            this.btnMenu.ImageList = this.imgMenu;
            this.btnMenu.Location = new System.Drawing.Point(27, 12);
            this.btnMenu.Name = "btnMenu";
            this.btnMenu.Size = new System.Drawing.Size(96, 18);
            this.btnMenu.TabIndex = 18;
            this.btnMenu.Text = "      Menu";
            this.btnMenu.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnMenu.Click += new System.EventHandler(this.btnMenu_Click);
            // 
            // mnuMenu
            // 
            this.mnuMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miClassicView,
            this.miOptions,
            this.miLogout});
            this.mnuMenu.Name = "mnuMenu";
            this.mnuMenu.ShowImageMargin = false;
            this.mnuMenu.Size = new System.Drawing.Size(118, 70);
            // 
            // miClassicView
            // 
            this.miClassicView.Name = "miClassicView";
            this.miClassicView.Size = new System.Drawing.Size(117, 22);
            this.miClassicView.Text = "Classic View";
            this.miClassicView.Click += new System.EventHandler(this.miClassicView_Click);
            // 
            // miOptions
            // 
            this.miOptions.Name = "miOptions";
            this.miOptions.Size = new System.Drawing.Size(117, 22);
            this.miOptions.Text = "Options";
            this.miOptions.Click += new System.EventHandler(this.miOptions_Click);
            // 
            // miLogout
            // 
            this.miLogout.Name = "miLogout";
            this.miLogout.Size = new System.Drawing.Size(117, 22);
            this.miLogout.Text = "Logout";
            this.miLogout.Click += new System.EventHandler(this.miLogout_Click);
            // 
            // imgMenu
            // 
            this.imgMenu.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgMenu.ImageStream")));
            this.imgMenu.TransparentColor = System.Drawing.Color.Transparent;
            this.imgMenu.Images.SetKeyName(0, "menu-normal.png");
            // 
            // btnUpgradeNow
            // 
            this.btnUpgradeNow.BackColor = System.Drawing.Color.Transparent;
            this.btnUpgradeNow.CornerRadius = 4;
            this.btnUpgradeNow.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnUpgradeNow.Font = new System.Drawing.Font("Arial", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(204)));
            this.btnUpgradeNow.ForeColor = System.Drawing.Color.White;
            this.btnUpgradeNow.ImageIndex = 0;
            this.btnUpgradeNow.ImageIndexHot = 1;
            this.btnUpgradeNow.ImageList = this.imgUpgradeNow;
            this.btnUpgradeNow.Location = new System.Drawing.Point(549, -1);
            this.btnUpgradeNow.Name = "btnUpgradeNow";
            this.btnUpgradeNow.RoundCorners = DorbeVex.Client.Library.UI.Controls.Corners.All;
            this.btnUpgradeNow.Size = new System.Drawing.Size(155, 36);
            this.btnUpgradeNow.TabIndex = 15;
            this.btnUpgradeNow.Text = "UPGRADE NOW";
            this.btnUpgradeNow.Click += new System.EventHandler(this.btnUpgradeNow_Click);
            // 
            // imgUpgradeNow
            // 
            this.imgUpgradeNow.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgUpgradeNow.ImageStream")));
            this.imgUpgradeNow.TransparentColor = System.Drawing.Color.Transparent;
            this.imgUpgradeNow.Images.SetKeyName(0, "upgrade-now-normal.png");
            this.imgUpgradeNow.Images.SetKeyName(1, "upgrade-now-hot.png");
            // 
            // lblPromo
            // 
            this.lblPromo.BackColor = System.Drawing.Color.Transparent;
            this.lblPromo.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblPromo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(79)))), ((int)(((byte)(103)))));
            this.lblPromo.Location = new System.Drawing.Point(148, 390);
            this.lblPromo.Name = "lblPromo";
            this.lblPromo.Size = new System.Drawing.Size(565, 38);
            this.lblPromo.TabIndex = 19;
            this.lblPromo.Text = "Back up any data, any time, to any destination. Back up your emails daily to the " +
                "Internet, backup your\r\nwhole system to a local USB drive weekly, or back up MyDoc" +
                "uments to the network server hourly";
            // 
            // lblWelcome
            // 
            this.lblWelcome.AutoSize = true;
            this.lblWelcome.BackColor = System.Drawing.Color.Transparent;
            this.lblWelcome.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblWelcome.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(79)))), ((int)(((byte)(103)))));
            this.lblWelcome.Location = new System.Drawing.Point(148, 368);
            this.lblWelcome.Name = "lblWelcome";
            this.lblWelcome.Size = new System.Drawing.Size(183, 15);
            this.lblWelcome.TabIndex = 18;
            this.lblWelcome.Text = "Welcome to Vaultline";
            // 
            // lblUsedSpace
            // 
            this.lblUsedSpace.AutoSize = true;
            this.lblUsedSpace.BackColor = System.Drawing.Color.Transparent;
            this.lblUsedSpace.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblUsedSpace.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(60)))), ((int)(((byte)(94)))));
            this.lblUsedSpace.Location = new System.Drawing.Point(587, 188);
            this.lblUsedSpace.Name = "lblUsedSpace";
            this.lblUsedSpace.Size = new System.Drawing.Size(78, 15);
            this.lblUsedSpace.TabIndex = 26;
            this.lblUsedSpace.Text = "Used Space:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(124)))), ((int)(((byte)(179)))));
            this.label2.Location = new System.Drawing.Point(471, 188);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(78, 15);
            this.label2.TabIndex = 22;
            this.label2.Text = "Used Space:";
            // 
            // lnkWebPortal
            // 
            this.lnkWebPortal.AutoSize = true;
            this.lnkWebPortal.BackColor = System.Drawing.Color.Transparent;
            this.lnkWebPortal.Font = new System.Drawing.Font("Arial", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lnkWebPortal.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(27)))), ((int)(((byte)(110)))), ((int)(((byte)(171)))));
            this.lnkWebPortal.Location = new System.Drawing.Point(525, 283);
            this.lnkWebPortal.Name = "lnkWebPortal";
            this.lnkWebPortal.Size = new System.Drawing.Size(109, 16);
            this.lnkWebPortal.TabIndex = 29;
            this.lnkWebPortal.TabStop = true;
            this.lnkWebPortal.Text = "Go to Web Portal";
            this.lnkWebPortal.Click += new System.EventHandler(this.lnkWebPortal_Click);
            this.lnkWebPortal.MouseEnter += new System.EventHandler(this.HintControl_MouseEnter);
            this.lnkWebPortal.MouseLeave += new System.EventHandler(this.HintControl_MouseLeave);
            // 
            // lblExpirationDate
            // 
            this.lblExpirationDate.AutoSize = true;
            this.lblExpirationDate.BackColor = System.Drawing.Color.Transparent;
            this.lblExpirationDate.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblExpirationDate.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(60)))), ((int)(((byte)(94)))));
            this.lblExpirationDate.Location = new System.Drawing.Point(587, 226);
            this.lblExpirationDate.Name = "lblExpirationDate";
            this.lblExpirationDate.Size = new System.Drawing.Size(93, 15);
            this.lblExpirationDate.TabIndex = 28;
            this.lblExpirationDate.Text = "Expiration Date:";
            // 
            // lblAvailableSpace
            // 
            this.lblAvailableSpace.AutoSize = true;
            this.lblAvailableSpace.BackColor = System.Drawing.Color.Transparent;
            this.lblAvailableSpace.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblAvailableSpace.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(60)))), ((int)(((byte)(94)))));
            this.lblAvailableSpace.Location = new System.Drawing.Point(587, 207);
            this.lblAvailableSpace.Name = "lblAvailableSpace";
            this.lblAvailableSpace.Size = new System.Drawing.Size(97, 15);
            this.lblAvailableSpace.TabIndex = 27;
            this.lblAvailableSpace.Text = "Available Space:";
            // 
            // lblLastBackupDate
            // 
            this.lblLastBackupDate.AutoSize = true;
            this.lblLastBackupDate.BackColor = System.Drawing.Color.Transparent;
            this.lblLastBackupDate.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblLastBackupDate.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(13)))), ((int)(((byte)(60)))), ((int)(((byte)(94)))));
            this.lblLastBackupDate.Location = new System.Drawing.Point(587, 245);
            this.lblLastBackupDate.Name = "lblLastBackupDate";
            this.lblLastBackupDate.Size = new System.Drawing.Size(107, 15);
            this.lblLastBackupDate.TabIndex = 33;
            this.lblLastBackupDate.Text = "Last Backup Date:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(124)))), ((int)(((byte)(179)))));
            this.label4.Location = new System.Drawing.Point(471, 226);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(93, 15);
            this.label4.TabIndex = 24;
            this.label4.Text = "Expiration Date:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(124)))), ((int)(((byte)(179)))));
            this.label3.Location = new System.Drawing.Point(471, 207);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(97, 15);
            this.label3.TabIndex = 23;
            this.label3.Text = "Available Space:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.Font = new System.Drawing.Font("Arial", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.label6.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(117)))), ((int)(((byte)(130)))));
            this.label6.Location = new System.Drawing.Point(542, 147);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(88, 18);
            this.label6.TabIndex = 30;
            this.label6.Text = "My Account";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.BackColor = System.Drawing.Color.Transparent;
            this.label9.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.label9.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(49)))), ((int)(((byte)(124)))), ((int)(((byte)(179)))));
            this.label9.Location = new System.Drawing.Point(471, 245);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(107, 15);
            this.label9.TabIndex = 32;
            this.label9.Text = "Last Backup Date:";
            // 
            // imgRestoreTab
            // 
            this.imgRestoreTab.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgRestoreTab.ImageStream")));
            this.imgRestoreTab.TransparentColor = System.Drawing.Color.Transparent;
            this.imgRestoreTab.Images.SetKeyName(0, "normal");
            this.imgRestoreTab.Images.SetKeyName(1, "hot");
            this.imgRestoreTab.Images.SetKeyName(2, "active");
            // 
            // imgBackupTab
            // 
            this.imgBackupTab.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgBackupTab.ImageStream")));
            this.imgBackupTab.TransparentColor = System.Drawing.Color.Transparent;
            this.imgBackupTab.Images.SetKeyName(0, "normal");
            this.imgBackupTab.Images.SetKeyName(1, "hot");
            this.imgBackupTab.Images.SetKeyName(2, "active");
            // 
            // btnRestoreTb
            // 
            this.btnRestoreTb.BackColor = System.Drawing.Color.Transparent;
            this.btnRestoreTb.Image = ((System.Drawing.Image)(resources.GetObject("btnRestoreTb.Image")));
            this.btnRestoreTb.Location = new System.Drawing.Point(159, 65);
            this.btnRestoreTb.Name = "btnRestoreTb";
            this.btnRestoreTb.Size = new System.Drawing.Size(125, 45);
            this.btnRestoreTb.TabIndex = 17;
            this.btnRestoreTb.TabStop = false;
            this.btnRestoreTb.Click += new System.EventHandler(this.btnRestoreTb_Click);
            this.btnRestoreTb.MouseEnter += new System.EventHandler(this.btnRestoreTb_MouseEnter);
            this.btnRestoreTb.MouseLeave += new System.EventHandler(this.btnRestoreTb_MouseLeave);
            // 
            // btnSupportTb
            // 
            this.btnSupportTb.BackColor = System.Drawing.Color.Transparent;
            this.btnSupportTb.Image = ((System.Drawing.Image)(resources.GetObject("btnSupportTb.Image")));
            this.btnSupportTb.Location = new System.Drawing.Point(579, 71);
            this.btnSupportTb.Name = "btnSupportTb";
            this.btnSupportTb.Size = new System.Drawing.Size(125, 38);
            this.btnSupportTb.TabIndex = 31;
            this.btnSupportTb.TabStop = false;
            this.btnSupportTb.Click += new System.EventHandler(this.btnSupportTb_Click);
            this.btnSupportTb.MouseEnter += new System.EventHandler(this.btnSupportTb_MouseEnter);
            this.btnSupportTb.MouseLeave += new System.EventHandler(this.btnSupportTb_MouseLeave);
            // 
            // imgSupportTab
            // 
            this.imgSupportTab.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgSupportTab.ImageStream")));
            this.imgSupportTab.TransparentColor = System.Drawing.Color.Transparent;
            this.imgSupportTab.Images.SetKeyName(0, "normal");
            this.imgSupportTab.Images.SetKeyName(1, "hot");
            this.imgSupportTab.Images.SetKeyName(2, "active");
            // 
            // mnuRunLBW
            // 
            this.mnuRunLBW.Name = "mnuRunLBW";
            this.mnuRunLBW.ShowImageMargin = false;
            this.mnuRunLBW.Size = new System.Drawing.Size(36, 4);
            // 
            // pnlRestoreTb
            // 
            this.pnlRestoreTb.Location = new System.Drawing.Point(162, 108);
            this.pnlRestoreTb.Name = "pnlRestoreTb";
            this.pnlRestoreTb.Size = new System.Drawing.Size(119, 8);
            this.pnlRestoreTb.TabIndex = 32;
            // 
            // pnlBackupTb
            // 
            this.pnlBackupTb.Location = new System.Drawing.Point(28, 108);
            this.pnlBackupTb.Name = "pnlBackupTb";
            this.pnlBackupTb.Size = new System.Drawing.Size(119, 8);
            this.pnlBackupTb.TabIndex = 33;
            // 
            // pnlSupportTb
            // 
            this.pnlSupportTb.Location = new System.Drawing.Point(582, 107);
            this.pnlSupportTb.Name = "pnlSupportTb";
            this.pnlSupportTb.Size = new System.Drawing.Size(119, 8);
            this.pnlSupportTb.TabIndex = 34;
            // 
            // FrmNewWizardHomePage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(725, 437);
            this.Controls.Add(this.pnlSupportTb);
            this.Controls.Add(this.pnlBackupTb);
            this.Controls.Add(this.btnSupportTb);
            this.Controls.Add(this.btnRestoreTb);
            this.Controls.Add(this.pnlRestoreTb);
            this.Controls.Add(this.pbImage);
            this.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.Name = "FrmNewWizardHomePage";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmNewWizardHomePage_FormClosing);
            this.Load += new System.EventHandler(this.FrmNewWizardHomePage_Load);
            this.pnlRestore.ResumeLayout(false);
            this.pnlRestore.PerformLayout();
            this.pnlBackup.ResumeLayout(false);
            this.pnlBackup.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
            this.pbImage.ResumeLayout(false);
            this.pbImage.PerformLayout();
            this.pnlSupport.ResumeLayout(false);
            this.pnlSupport.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnBackupTb)).EndInit();
            this.mnuMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnRestoreTb)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnSupportTb)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
