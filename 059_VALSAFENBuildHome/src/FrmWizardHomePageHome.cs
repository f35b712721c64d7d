/*
 * Builds the wizard home page and adds local-backup controls on top of the inherited online backup
 * and restore page. The constructor decides once, by whether a named file exists in the
 * application's startup folder, if those local controls are shown. Button clicks either open a
 * wizard or start a backup directly. "Run Now" for local backup picks among scheduled local tasks
 * through a context menu that is rebuilt on every click. Hover hints set the promo label for this
 * page's buttons and pass all others to the base class.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using DorbeVex.Common;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.Core.TaskSheduler;
using DorbeVex.Client.Library.Repositories;
using DorbeVex.Client.Library.Core.SmartScanner;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.Controls;
using VALSAFEN.Client.Core.DB;

namespace VALSAFEN.Build.Home
{
    public class FrmWizardHomePageHome : FrmWizardHomePage, IFrmWizardHomePage
    {
        #region Members

        private System.ComponentModel.IContainer components;

        private SButton btnRestoreUsingULS;
        private SButton btnBackupUsingFFLS;
        private SButton btnBackupUsingCDDVDLS;

        private System.Windows.Forms.Label labelLocalServer;
        /// <summary>
        /// Holds two images added after InitializeComponent: index 0 and index 1, which the restore
        /// button uses as its normal and hot images.
        /// </summary>
        private ImageList imgLocalServer;
        private ContextMenuStrip contextMenuLocalTasks;

        private object mOnLoadedHandler;

        #endregion
        #region Constructors

        public FrmWizardHomePageHome()
        {
            // Must run first, because the steps below touch controls and image lists that it
            // creates.
            InitializeComponent();

            SetActiveTab();

            //
            // Initializing ImageList for local FREE and licensed versions
            //
            LoadLocalServerStaffImages();

            //
            // Determine application type. Show or not show local server-related stuff in UI interface.
            //

            bool ab = File.Exists(Path.Combine(Application.StartupPath, ApplicationConstants.PRODUCT_APPLICATION_FFLS_NAME));
            //
            // Enabling or disabling Backup using FFLS functionality
            //
            btnBackupUsingCDDVDLS.Visible = ab;
            // One flag drives all four local controls, so they are always shown or hidden
            // together.
            btnBackupUsingFFLS.Visible = ab;
            //
            // Enabling or disabling Restore using ULS functionality
            //
            labelLocalServer.Visible = ab;
            btnRestoreUsingULS.Visible = ab;


            // Handle mouse leave up (in like a few pixels of other control)
            btnRestoreUsingULS.MouseLeave += this.HintControl_MouseLeave;
            btnBackupUsingCDDVDLS.MouseLeave += this.HintControl_MouseLeave;
            btnBackupUsingFFLS.MouseLeave += this.HintControl_MouseLeave;

        }
        #endregion
        #region Properties

        public object OnLoadedHandler
        {
            get
            {
                return mOnLoadedHandler;
            }
            set
            {
                // The value is only stored and returned by this class.
                mOnLoadedHandler = value;
            }
        }

        #endregion
        #region Initialization

        private void LoadLocalServerStaffImages()
        {
            // The order of these Add calls sets the image indexes the restore button relies on, so
            // swapping them swaps its normal and hover images.
            imgLocalServer.Images.Add(FrmWizardHomePage.LoadImage(ApplicationConstants.PRODUCT_BACKUP_USING_FFLS_BITMAP));
            imgLocalServer.Images.Add(FrmWizardHomePage.LoadImage(ApplicationConstants.PRODUCT_RESORE_USING_ULS_BITMAP));
        }

        #endregion
        #region Hint System

        protected override void HintControl_MouseEnter(object sender, EventArgs e)
        {
            if (sender == btnSelectBackup)
            {
                lblPromo.Text = Resources.WizardsHome_BackupSetup;
            }
            else if (sender == btnRunORW)
            {
                lblPromo.Text = Resources.WizardsHome_RecoverDescription;
            }
            else if (sender == btnRunOnlineBackup)
            {
                lblPromo.Text = Resources.WizardsHome_BackupNow;
            }
            else if (sender == btnBackupUsingFFLS)
            {
                lblPromo.Text = Resources.WizardsHome_LocalBackupSetup;
            }
            else if (sender == btnBackupUsingCDDVDLS)
            {
                lblPromo.Text = Resources.WizardsHome_LocalBackupNow;
            }
            else if (sender == btnRestoreUsingULS)
            {
                lblPromo.Text = Resources.WizardsHome_LocalRecoverDescription;
            }
            else
            {
                // Any control not handled above keeps the base page's hint text.
                base.HintControl_MouseEnter(sender, e);
            }
        }

        #endregion
        #region Event Handling

        protected override void OnSelectBackupsClick()
        {
            // Launching Backup Wizard
            RunOnlineBackupWizard();
        }

        protected override void OnRunNowClick()
        {
            // Run Existing backup
            ScanSettingsRepository ssRepository = new ScanSettingsRepository(Global.Account, DB.Config());

            // May return null, which the check below treats like DoNotScan being set.
            SmartScannerSettings settings = ssRepository.Load();

            BackupsetRepository backupsetRepository = new BackupsetRepository();
            // Backs up at once if a cloud backup set exists or scanning is enabled. For example,
            // no backup set and null settings leads to the wizard instead.
            if (backupsetRepository.HasBackupset(Global.Account.Login, VALSAFEN.Client.Core.Domain.BackupOption.BackupToCloud) ||
                (settings != null && !settings.DoNotScan))
            {
                TaskService.StartOnlineBackup(Global.Account.Login, false);
            }
            else
            {
                RunOnlineBackupWizard();
            }
        }

        protected override void OnRunRestoreClick(object sender)
        {
            RunOnlineRecoveryWizard();
        }

        private void OnConfigureLocalBackupClick(object sender, EventArgs e)
        {
            RunLocalBackupWizard();
        }

        private void OnConfigureLocalRestoreClick(object sender, EventArgs e)
        {
            RunLocalRecoveryWizard();
        }

        private void OnRunLocalBackupClick(object sender, EventArgs e)
        {
            // Rebuilds the menu from the current task list, so the item count below matches the
            // scheduler's tasks at this moment.
            FillContextMenu();
            // Exactly one task is run directly, with no menu shown.
            if (contextMenuLocalTasks.Items.Count == 1)
            {
                contextMenuLocalTasks.Items[0].PerformClick();
                return;
            }
            if (contextMenuLocalTasks.Items.Count > 1)
            {
                // Opens the menu directly below the clicked button, at its left edge and at a
                // height equal to the button's own height.
                contextMenuLocalTasks.Show(sender as Control, 0, (sender as Control).Height);
                return;
            }
            // Reached only when no local backup task exists, so the user is sent to set one up.
            RunLocalBackupWizard();
        }

        #region Local Archive

        private void FillContextMenu()
        {
            // Clearing first keeps repeated clicks from adding duplicate entries.
            contextMenuLocalTasks.Items.Clear();
            List<DorbeVex.Integration.Scheduler.Task> tasks = TaskService.GetTasksLocalBackup();
            foreach (DorbeVex.Integration.Scheduler.Task item in tasks)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem(item.Name);
                // The task travels in Tag, so the shared handler below can find which task to run
                // from the clicked item.
                menuItem.Tag = item;
                // Runs the task carried by the item that raised the click.
                menuItem.Click += (as_s, as_e) => ((DorbeVex.Integration.Scheduler.Task)(as_s as ToolStripMenuItem).Tag).Run();
                contextMenuLocalTasks.Items.Add(menuItem);
            }
        }

        #endregion

        #endregion
        #region Cleaning up

        protected override void Dispose(bool disposing)
        {
            // Releases the image list and context menu, which InitializeComponent registered with
            // this container.
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        } 
        #endregion
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            labelLocalServer = new Label();
            btnRestoreUsingULS = new SButton();
            imgLocalServer = new ImageList(components);
            btnBackupUsingFFLS = new SButton();
            btnBackupUsingCDDVDLS = new SButton();
            contextMenuLocalTasks = new ContextMenuStrip(components);
            ((System.ComponentModel.ISupportInitialize)(pbImage)).BeginInit();
            pbImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(btnBackupTb)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnRestoreTb)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnSupportTb)).BeginInit();
            pnlBackup.SuspendLayout();
            pnlRestore.SuspendLayout();
            pnlSupport.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(picLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(btnAdvancedTb)).BeginInit();
            pnlAdvanced.SuspendLayout();
            SuspendLayout();
            // 
            // btnSelectBackup
            // 
            btnSelectBackup.Text = "  Select Files and Folders...";
            // 
            // btnRunORW
            // 
            btnRunORW.Text = "        Advanced Recover";
            // 
            // pnlBackup
            // 
            pnlBackup.Controls.Add(btnBackupUsingFFLS);
            pnlBackup.Controls.Add(btnBackupUsingCDDVDLS);
            pnlBackup.Controls.SetChildIndex(btnBackupUsingCDDVDLS, 0);
            pnlBackup.Controls.SetChildIndex(btnBackupUsingFFLS, 0);
            pnlBackup.Controls.SetChildIndex(btnRunOnlineBackup, 0);
            pnlBackup.Controls.SetChildIndex(label5, 0);
            pnlBackup.Controls.SetChildIndex(btnSelectBackup, 0);
            // 
            // pnlRestore
            // 
            pnlRestore.Controls.Add(labelLocalServer);
            pnlRestore.Controls.Add(btnRestoreUsingULS);
            pnlRestore.Controls.SetChildIndex(btnRunORW, 0);
            pnlRestore.Controls.SetChildIndex(btnRestoreUsingULS, 0);
            pnlRestore.Controls.SetChildIndex(labelLocalServer, 0);
            pnlRestore.Controls.SetChildIndex(label7, 0);
            // 
            // labelLocalServer
            // 
            labelLocalServer.AutoSize = true;
            labelLocalServer.Font = new Font("Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Pixel);
            labelLocalServer.ForeColor = Color.DimGray;
            labelLocalServer.Location = new Point(210, 142);
            labelLocalServer.Name = "labelLocalServer";
            labelLocalServer.Size = new Size(177, 14);
            labelLocalServer.TabIndex = 25;
            labelLocalServer.Text = "(for Free Local Backup Server)";
            // 
            // btnRestoreUsingULS
            // 
            btnRestoreUsingULS.BackColor = Color.Transparent;
            btnRestoreUsingULS.CornerRadius = 4;
            btnRestoreUsingULS.Cursor = Cursors.Default;
            btnRestoreUsingULS.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            btnRestoreUsingULS.ForeColor = Color.Black;
            btnRestoreUsingULS.ImageIndex = 0;
            btnRestoreUsingULS.ImageIndexHot = 1;
            btnRestoreUsingULS.ImageList = imgLocalServer;
            btnRestoreUsingULS.Location = new Point(51, 133);
            btnRestoreUsingULS.Name = "btnRestoreUsingULS";
            btnRestoreUsingULS.RoundCorners = Corners.TopLeft | Corners.TopRight | Corners.BottomLeft | Corners.BottomRight;
            btnRestoreUsingULS.Size = new Size(155, 34);
            btnRestoreUsingULS.TabIndex = 24;
            btnRestoreUsingULS.Text = "      Recover Now";
            btnRestoreUsingULS.TextShadowColor = Color.White;
            btnRestoreUsingULS.Click += OnConfigureLocalRestoreClick;
            btnRestoreUsingULS.MouseEnter += HintControl_MouseEnter;
            // 
            // imgLocalServer
            // 
            imgLocalServer.ColorDepth = ColorDepth.Depth32Bit;
            imgLocalServer.ImageSize = new Size(154, 33);
            imgLocalServer.TransparentColor = Color.Transparent;
            // 
            // btnBackupUsingFFLS
            // 
            btnBackupUsingFFLS.BackColor = Color.Transparent;
            btnBackupUsingFFLS.CornerRadius = 4;
            btnBackupUsingFFLS.Cursor = Cursors.Default;
            btnBackupUsingFFLS.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            btnBackupUsingFFLS.ForeColor = Color.Black;
            btnBackupUsingFFLS.ImageIndex = 2;
            btnBackupUsingFFLS.ImageIndexHot = 3;
            btnBackupUsingFFLS.ImageList = imgConfigureBackup;
            btnBackupUsingFFLS.Location = new Point(51, 133);
            btnBackupUsingFFLS.Name = "btnBackupUsingFFLS";
            btnBackupUsingFFLS.RoundCorners = Corners.TopLeft | Corners.TopRight | Corners.BottomLeft;
            btnBackupUsingFFLS.Size = new Size(189, 34);
            btnBackupUsingFFLS.TabIndex = 20;
            btnBackupUsingFFLS.Text = "          Configure Local Backup...";
            btnBackupUsingFFLS.TextShadowColor = Color.White;
            btnBackupUsingFFLS.Click += OnConfigureLocalBackupClick;
            btnBackupUsingFFLS.MouseEnter += HintControl_MouseEnter;
            // 
            // btnBackupUsingCDDVDLS
            // 
            btnBackupUsingCDDVDLS.BackColor = Color.Transparent;
            btnBackupUsingCDDVDLS.CornerRadius = 4;
            btnBackupUsingCDDVDLS.Cursor = Cursors.Default;
            btnBackupUsingCDDVDLS.Font = new Font("Segoe UI", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            btnBackupUsingCDDVDLS.ForeColor = Color.Black;
            btnBackupUsingCDDVDLS.ImageIndex = 0;
            btnBackupUsingCDDVDLS.ImageIndexHot = 1;
            btnBackupUsingCDDVDLS.ImageList = imgRunNow;
            btnBackupUsingCDDVDLS.Location = new Point(246, 133);
            btnBackupUsingCDDVDLS.Name = "btnBackupUsingCDDVDLS";
            btnBackupUsingCDDVDLS.RoundCorners = Corners.TopLeft | Corners.TopRight | Corners.BottomLeft | Corners.BottomRight;
            btnBackupUsingCDDVDLS.Size = new Size(119, 34);
            btnBackupUsingCDDVDLS.TabIndex = 19;
            btnBackupUsingCDDVDLS.Text = "      Run Now";
            btnBackupUsingCDDVDLS.TextShadowColor = Color.White;
            btnBackupUsingCDDVDLS.Click += new EventHandler(OnRunLocalBackupClick);
            btnBackupUsingCDDVDLS.MouseEnter += HintControl_MouseEnter;
            // 
            // contextMenuLocalTasks
            // 
            contextMenuLocalTasks.Name = "contextMenuLocalTasks";
            contextMenuLocalTasks.ShowImageMargin = false;
            contextMenuLocalTasks.Size = new Size(36, 4);
            // 
            // FrmWizardHomePageHome
            // 
            ClientSize = new Size(725, 437);
            Name = "FrmWizardHomePageHome";
            Controls.SetChildIndex(pbImage, 0);
            Controls.SetChildIndex(pnlRestoreTb, 0);
            Controls.SetChildIndex(pnlBackupTb, 0);
            Controls.SetChildIndex(pnlSupportTb, 0);
            Controls.SetChildIndex(pnlAdvancedTb, 0);
            ((System.ComponentModel.ISupportInitialize)(pbImage)).EndInit();
            pbImage.ResumeLayout(false);
            pbImage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(btnBackupTb)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnRestoreTb)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnSupportTb)).EndInit();
            pnlBackup.ResumeLayout(false);
            pnlBackup.PerformLayout();
            pnlRestore.ResumeLayout(false);
            pnlRestore.PerformLayout();
            pnlSupport.ResumeLayout(false);
            pnlSupport.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(picLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(btnAdvancedTb)).EndInit();
            pnlAdvanced.ResumeLayout(false);
            pnlAdvanced.PerformLayout();
            ResumeLayout(false);
        }


        #endregion
    }
}
