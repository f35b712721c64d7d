/*
 * Shows a finished recovery's summary from a RecoveryReport: the recovery folder, whether original
 * paths were included, and the success and error counts. The constructor fills the value labels
 * once, after the designer layout is built. Three buttons act on the report: one opens a modal
 * details dialog, one opens the recovery folder in Explorer, and one raises Close for the host.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALSAFENControls = DorbeVex.Client.Library.UI.Controls;

namespace CalnoNo.Recovery
{
    /// <summary>
    /// Permet d'afficher le résumé de la récupération (Nombre d'erreurs, Dossier de sauvegarde, etc...)
    /// </summary>
    public class frmReport : System.Windows.Forms.UserControl
    {
        #region Object Viariables
        /// <summary>
        /// Kept after construction so the details dialog and the open-folder button can reuse the
        /// report and the aborted flag.
        /// </summary>
        private RecoveryReport _report;
        private bool _aborted;
        #endregion

        #region Genreted Code
        private VALSAFENControls.SeparatorLine sepLine;
        private System.Windows.Forms.Button btnDetails;
        private System.Windows.Forms.Button btnOpenDir;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblRecoveryDir;
        private System.Windows.Forms.Label lblOriginalPathIncluded;
        private System.Windows.Forms.Label lblErrorsFiles;
        private System.Windows.Forms.Label lblRecoveredFiles;
        private System.Windows.Forms.Label lblErrorsFilesText;
        private System.Windows.Forms.Label lblRecoveredFilesText;
        private System.Windows.Forms.Label lblOriginalPathIncludedText;
        private System.Windows.Forms.Label lblRecoveryDirText;

        /// <summary>
        /// This control never removes itself; the host must subscribe and take it down.
        /// </summary>
        public event EventHandler Close;
        protected virtual void OnClose()
        {
            if (Close != null)
                Close(this, EventArgs.Empty);
        }


        private System.ComponentModel.Container components = null;

        public frmReport(RecoveryReport recoveryReport, bool aborted)
        {
            // Must come first, because the labels assigned below are created here.
            InitializeComponent();
            _report = recoveryReport;
            _aborted = aborted;
            lblRecoveryDirText.Text = _report.RecoveryDirectory;
            // Shows the localized Yes or No text rather than the raw boolean.
            lblOriginalPathIncludedText.Text = (_report.PathInclude == true) ? SR.RecoverProgress.Yes : SR.RecoverProgress.No;
            lblRecoveredFilesText.Text = _report.SuccessfullyCount.ToString();
            lblErrorsFilesText.Text = _report.ErrorsCount.ToString();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Nettoyer les ressources utilisées.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmReport));
            this.lblRecoveryDir = new System.Windows.Forms.Label();
            this.lblOriginalPathIncluded = new System.Windows.Forms.Label();
            this.lblErrorsFiles = new System.Windows.Forms.Label();
            this.lblRecoveredFiles = new System.Windows.Forms.Label();
            this.lblErrorsFilesText = new System.Windows.Forms.Label();
            this.lblRecoveredFilesText = new System.Windows.Forms.Label();
            this.lblOriginalPathIncludedText = new System.Windows.Forms.Label();
            this.lblRecoveryDirText = new System.Windows.Forms.Label();
            this.sepLine = new VALSAFENControls.SeparatorLine();
            this.btnDetails = new System.Windows.Forms.Button();
            this.btnOpenDir = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblRecoveryDir
            // 
            this.lblRecoveryDir.AccessibleDescription = resources.GetString("lblRecoveryDir.AccessibleDescription");
            this.lblRecoveryDir.AccessibleName = resources.GetString("lblRecoveryDir.AccessibleName");
            this.lblRecoveryDir.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblRecoveryDir.Anchor")));
            this.lblRecoveryDir.AutoSize = ((bool)(resources.GetObject("lblRecoveryDir.AutoSize")));
            this.lblRecoveryDir.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblRecoveryDir.Dock")));
            this.lblRecoveryDir.Enabled = ((bool)(resources.GetObject("lblRecoveryDir.Enabled")));
            this.lblRecoveryDir.Font = ((System.Drawing.Font)(resources.GetObject("lblRecoveryDir.Font")));
            this.lblRecoveryDir.Image = ((System.Drawing.Image)(resources.GetObject("lblRecoveryDir.Image")));
            this.lblRecoveryDir.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblRecoveryDir.ImageAlign")));
            this.lblRecoveryDir.ImageIndex = ((int)(resources.GetObject("lblRecoveryDir.ImageIndex")));
            this.lblRecoveryDir.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblRecoveryDir.ImeMode")));
            this.lblRecoveryDir.Location = ((System.Drawing.Point)(resources.GetObject("lblRecoveryDir.Location")));
            this.lblRecoveryDir.Name = "lblRecoveryDir";
            this.lblRecoveryDir.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblRecoveryDir.RightToLeft")));
            this.lblRecoveryDir.Size = ((System.Drawing.Size)(resources.GetObject("lblRecoveryDir.Size")));
            this.lblRecoveryDir.TabIndex = ((int)(resources.GetObject("lblRecoveryDir.TabIndex")));
            this.lblRecoveryDir.Text = resources.GetString("lblRecoveryDir.Text");
            this.lblRecoveryDir.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblRecoveryDir.TextAlign")));
            this.lblRecoveryDir.Visible = ((bool)(resources.GetObject("lblRecoveryDir.Visible")));
            // 
            // lblOriginalPathIncluded
            // 
            this.lblOriginalPathIncluded.AccessibleDescription = resources.GetString("lblOriginalPathIncluded.AccessibleDescription");
            this.lblOriginalPathIncluded.AccessibleName = resources.GetString("lblOriginalPathIncluded.AccessibleName");
            this.lblOriginalPathIncluded.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblOriginalPathIncluded.Anchor")));
            this.lblOriginalPathIncluded.AutoSize = ((bool)(resources.GetObject("lblOriginalPathIncluded.AutoSize")));
            this.lblOriginalPathIncluded.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblOriginalPathIncluded.Dock")));
            this.lblOriginalPathIncluded.Enabled = ((bool)(resources.GetObject("lblOriginalPathIncluded.Enabled")));
            this.lblOriginalPathIncluded.Font = ((System.Drawing.Font)(resources.GetObject("lblOriginalPathIncluded.Font")));
            this.lblOriginalPathIncluded.Image = ((System.Drawing.Image)(resources.GetObject("lblOriginalPathIncluded.Image")));
            this.lblOriginalPathIncluded.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOriginalPathIncluded.ImageAlign")));
            this.lblOriginalPathIncluded.ImageIndex = ((int)(resources.GetObject("lblOriginalPathIncluded.ImageIndex")));
            this.lblOriginalPathIncluded.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblOriginalPathIncluded.ImeMode")));
            this.lblOriginalPathIncluded.Location = ((System.Drawing.Point)(resources.GetObject("lblOriginalPathIncluded.Location")));
            this.lblOriginalPathIncluded.Name = "lblOriginalPathIncluded";
            this.lblOriginalPathIncluded.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblOriginalPathIncluded.RightToLeft")));
            this.lblOriginalPathIncluded.Size = ((System.Drawing.Size)(resources.GetObject("lblOriginalPathIncluded.Size")));
            this.lblOriginalPathIncluded.TabIndex = ((int)(resources.GetObject("lblOriginalPathIncluded.TabIndex")));
            this.lblOriginalPathIncluded.Text = resources.GetString("lblOriginalPathIncluded.Text");
            this.lblOriginalPathIncluded.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOriginalPathIncluded.TextAlign")));
            this.lblOriginalPathIncluded.Visible = ((bool)(resources.GetObject("lblOriginalPathIncluded.Visible")));
            // 
            // lblErrorsFiles
            // 
            this.lblErrorsFiles.AccessibleDescription = resources.GetString("lblErrorsFiles.AccessibleDescription");
            this.lblErrorsFiles.AccessibleName = resources.GetString("lblErrorsFiles.AccessibleName");
            this.lblErrorsFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblErrorsFiles.Anchor")));
            this.lblErrorsFiles.AutoSize = ((bool)(resources.GetObject("lblErrorsFiles.AutoSize")));
            this.lblErrorsFiles.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblErrorsFiles.Dock")));
            this.lblErrorsFiles.Enabled = ((bool)(resources.GetObject("lblErrorsFiles.Enabled")));
            this.lblErrorsFiles.Font = ((System.Drawing.Font)(resources.GetObject("lblErrorsFiles.Font")));
            this.lblErrorsFiles.Image = ((System.Drawing.Image)(resources.GetObject("lblErrorsFiles.Image")));
            this.lblErrorsFiles.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblErrorsFiles.ImageAlign")));
            this.lblErrorsFiles.ImageIndex = ((int)(resources.GetObject("lblErrorsFiles.ImageIndex")));
            this.lblErrorsFiles.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblErrorsFiles.ImeMode")));
            this.lblErrorsFiles.Location = ((System.Drawing.Point)(resources.GetObject("lblErrorsFiles.Location")));
            this.lblErrorsFiles.Name = "lblErrorsFiles";
            this.lblErrorsFiles.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblErrorsFiles.RightToLeft")));
            this.lblErrorsFiles.Size = ((System.Drawing.Size)(resources.GetObject("lblErrorsFiles.Size")));
            this.lblErrorsFiles.TabIndex = ((int)(resources.GetObject("lblErrorsFiles.TabIndex")));
            this.lblErrorsFiles.Text = resources.GetString("lblErrorsFiles.Text");
            this.lblErrorsFiles.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblErrorsFiles.TextAlign")));
            this.lblErrorsFiles.Visible = ((bool)(resources.GetObject("lblErrorsFiles.Visible")));
            // 
            // lblRecoveredFiles
            // 
            this.lblRecoveredFiles.AccessibleDescription = resources.GetString("lblRecoveredFiles.AccessibleDescription");
            this.lblRecoveredFiles.AccessibleName = resources.GetString("lblRecoveredFiles.AccessibleName");
            this.lblRecoveredFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblRecoveredFiles.Anchor")));
            this.lblRecoveredFiles.AutoSize = ((bool)(resources.GetObject("lblRecoveredFiles.AutoSize")));
            this.lblRecoveredFiles.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblRecoveredFiles.Dock")));
            this.lblRecoveredFiles.Enabled = ((bool)(resources.GetObject("lblRecoveredFiles.Enabled")));
            this.lblRecoveredFiles.Font = ((System.Drawing.Font)(resources.GetObject("lblRecoveredFiles.Font")));
            this.lblRecoveredFiles.Image = ((System.Drawing.Image)(resources.GetObject("lblRecoveredFiles.Image")));
            this.lblRecoveredFiles.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblRecoveredFiles.ImageAlign")));
            this.lblRecoveredFiles.ImageIndex = ((int)(resources.GetObject("lblRecoveredFiles.ImageIndex")));
            this.lblRecoveredFiles.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblRecoveredFiles.ImeMode")));
            this.lblRecoveredFiles.Location = ((System.Drawing.Point)(resources.GetObject("lblRecoveredFiles.Location")));
            this.lblRecoveredFiles.Name = "lblRecoveredFiles";
            this.lblRecoveredFiles.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblRecoveredFiles.RightToLeft")));
            this.lblRecoveredFiles.Size = ((System.Drawing.Size)(resources.GetObject("lblRecoveredFiles.Size")));
            this.lblRecoveredFiles.TabIndex = ((int)(resources.GetObject("lblRecoveredFiles.TabIndex")));
            this.lblRecoveredFiles.Text = resources.GetString("lblRecoveredFiles.Text");
            this.lblRecoveredFiles.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblRecoveredFiles.TextAlign")));
            this.lblRecoveredFiles.Visible = ((bool)(resources.GetObject("lblRecoveredFiles.Visible")));
            // 
            // lblErrorsFilesText
            // 
            this.lblErrorsFilesText.AccessibleDescription = resources.GetString("lblErrorsFilesText.AccessibleDescription");
            this.lblErrorsFilesText.AccessibleName = resources.GetString("lblErrorsFilesText.AccessibleName");
            this.lblErrorsFilesText.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblErrorsFilesText.Anchor")));
            this.lblErrorsFilesText.AutoSize = ((bool)(resources.GetObject("lblErrorsFilesText.AutoSize")));
            this.lblErrorsFilesText.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblErrorsFilesText.Dock")));
            this.lblErrorsFilesText.Enabled = ((bool)(resources.GetObject("lblErrorsFilesText.Enabled")));
            this.lblErrorsFilesText.Font = ((System.Drawing.Font)(resources.GetObject("lblErrorsFilesText.Font")));
            this.lblErrorsFilesText.Image = ((System.Drawing.Image)(resources.GetObject("lblErrorsFilesText.Image")));
            this.lblErrorsFilesText.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblErrorsFilesText.ImageAlign")));
            this.lblErrorsFilesText.ImageIndex = ((int)(resources.GetObject("lblErrorsFilesText.ImageIndex")));
            this.lblErrorsFilesText.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblErrorsFilesText.ImeMode")));
            this.lblErrorsFilesText.Location = ((System.Drawing.Point)(resources.GetObject("lblErrorsFilesText.Location")));
            this.lblErrorsFilesText.Name = "lblErrorsFilesText";
            this.lblErrorsFilesText.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblErrorsFilesText.RightToLeft")));
            this.lblErrorsFilesText.Size = ((System.Drawing.Size)(resources.GetObject("lblErrorsFilesText.Size")));
            this.lblErrorsFilesText.TabIndex = ((int)(resources.GetObject("lblErrorsFilesText.TabIndex")));
            this.lblErrorsFilesText.Text = resources.GetString("lblErrorsFilesText.Text");
            this.lblErrorsFilesText.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblErrorsFilesText.TextAlign")));
            this.lblErrorsFilesText.Visible = ((bool)(resources.GetObject("lblErrorsFilesText.Visible")));
            // 
            // lblRecoveredFilesText
            // 
            this.lblRecoveredFilesText.AccessibleDescription = resources.GetString("lblRecoveredFilesText.AccessibleDescription");
            this.lblRecoveredFilesText.AccessibleName = resources.GetString("lblRecoveredFilesText.AccessibleName");
            this.lblRecoveredFilesText.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblRecoveredFilesText.Anchor")));
            this.lblRecoveredFilesText.AutoSize = ((bool)(resources.GetObject("lblRecoveredFilesText.AutoSize")));
            this.lblRecoveredFilesText.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblRecoveredFilesText.Dock")));
            this.lblRecoveredFilesText.Enabled = ((bool)(resources.GetObject("lblRecoveredFilesText.Enabled")));
            this.lblRecoveredFilesText.Font = ((System.Drawing.Font)(resources.GetObject("lblRecoveredFilesText.Font")));
            this.lblRecoveredFilesText.Image = ((System.Drawing.Image)(resources.GetObject("lblRecoveredFilesText.Image")));
            this.lblRecoveredFilesText.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblRecoveredFilesText.ImageAlign")));
            this.lblRecoveredFilesText.ImageIndex = ((int)(resources.GetObject("lblRecoveredFilesText.ImageIndex")));
            this.lblRecoveredFilesText.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblRecoveredFilesText.ImeMode")));
            this.lblRecoveredFilesText.Location = ((System.Drawing.Point)(resources.GetObject("lblRecoveredFilesText.Location")));
            this.lblRecoveredFilesText.Name = "lblRecoveredFilesText";
            this.lblRecoveredFilesText.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblRecoveredFilesText.RightToLeft")));
            this.lblRecoveredFilesText.Size = ((System.Drawing.Size)(resources.GetObject("lblRecoveredFilesText.Size")));
            this.lblRecoveredFilesText.TabIndex = ((int)(resources.GetObject("lblRecoveredFilesText.TabIndex")));
            this.lblRecoveredFilesText.Text = resources.GetString("lblRecoveredFilesText.Text");
            this.lblRecoveredFilesText.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblRecoveredFilesText.TextAlign")));
            this.lblRecoveredFilesText.Visible = ((bool)(resources.GetObject("lblRecoveredFilesText.Visible")));
            // 
            // lblOriginalPathIncludedText
            // 
            this.lblOriginalPathIncludedText.AccessibleDescription = resources.GetString("lblOriginalPathIncludedText.AccessibleDescription");
            this.lblOriginalPathIncludedText.AccessibleName = resources.GetString("lblOriginalPathIncludedText.AccessibleName");
            this.lblOriginalPathIncludedText.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblOriginalPathIncludedText.Anchor")));
            this.lblOriginalPathIncludedText.AutoSize = ((bool)(resources.GetObject("lblOriginalPathIncludedText.AutoSize")));
            this.lblOriginalPathIncludedText.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblOriginalPathIncludedText.Dock")));
            this.lblOriginalPathIncludedText.Enabled = ((bool)(resources.GetObject("lblOriginalPathIncludedText.Enabled")));
            this.lblOriginalPathIncludedText.Font = ((System.Drawing.Font)(resources.GetObject("lblOriginalPathIncludedText.Font")));
            this.lblOriginalPathIncludedText.Image = ((System.Drawing.Image)(resources.GetObject("lblOriginalPathIncludedText.Image")));
            this.lblOriginalPathIncludedText.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOriginalPathIncludedText.ImageAlign")));
            this.lblOriginalPathIncludedText.ImageIndex = ((int)(resources.GetObject("lblOriginalPathIncludedText.ImageIndex")));
            this.lblOriginalPathIncludedText.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblOriginalPathIncludedText.ImeMode")));
            this.lblOriginalPathIncludedText.Location = ((System.Drawing.Point)(resources.GetObject("lblOriginalPathIncludedText.Location")));
            this.lblOriginalPathIncludedText.Name = "lblOriginalPathIncludedText";
            this.lblOriginalPathIncludedText.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblOriginalPathIncludedText.RightToLeft")));
            this.lblOriginalPathIncludedText.Size = ((System.Drawing.Size)(resources.GetObject("lblOriginalPathIncludedText.Size")));
            this.lblOriginalPathIncludedText.TabIndex = ((int)(resources.GetObject("lblOriginalPathIncludedText.TabIndex")));
            this.lblOriginalPathIncludedText.Text = resources.GetString("lblOriginalPathIncludedText.Text");
            this.lblOriginalPathIncludedText.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblOriginalPathIncludedText.TextAlign")));
            this.lblOriginalPathIncludedText.Visible = ((bool)(resources.GetObject("lblOriginalPathIncludedText.Visible")));
            // 
            // lblRecoveryDirText
            // 
            this.lblRecoveryDirText.AccessibleDescription = resources.GetString("lblRecoveryDirText.AccessibleDescription");
            this.lblRecoveryDirText.AccessibleName = resources.GetString("lblRecoveryDirText.AccessibleName");
            this.lblRecoveryDirText.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblRecoveryDirText.Anchor")));
            this.lblRecoveryDirText.AutoSize = ((bool)(resources.GetObject("lblRecoveryDirText.AutoSize")));
            this.lblRecoveryDirText.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblRecoveryDirText.Dock")));
            this.lblRecoveryDirText.Enabled = ((bool)(resources.GetObject("lblRecoveryDirText.Enabled")));
            this.lblRecoveryDirText.Font = ((System.Drawing.Font)(resources.GetObject("lblRecoveryDirText.Font")));
            this.lblRecoveryDirText.Image = ((System.Drawing.Image)(resources.GetObject("lblRecoveryDirText.Image")));
            this.lblRecoveryDirText.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblRecoveryDirText.ImageAlign")));
            this.lblRecoveryDirText.ImageIndex = ((int)(resources.GetObject("lblRecoveryDirText.ImageIndex")));
            this.lblRecoveryDirText.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblRecoveryDirText.ImeMode")));
            this.lblRecoveryDirText.Location = ((System.Drawing.Point)(resources.GetObject("lblRecoveryDirText.Location")));
            this.lblRecoveryDirText.Name = "lblRecoveryDirText";
            this.lblRecoveryDirText.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblRecoveryDirText.RightToLeft")));
            this.lblRecoveryDirText.Size = ((System.Drawing.Size)(resources.GetObject("lblRecoveryDirText.Size")));
            this.lblRecoveryDirText.TabIndex = ((int)(resources.GetObject("lblRecoveryDirText.TabIndex")));
            this.lblRecoveryDirText.Text = resources.GetString("lblRecoveryDirText.Text");
            this.lblRecoveryDirText.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblRecoveryDirText.TextAlign")));
            this.lblRecoveryDirText.Visible = ((bool)(resources.GetObject("lblRecoveryDirText.Visible")));
            // 
            // sepLine
            // 
            this.sepLine.AccessibleDescription = resources.GetString("sepLine.AccessibleDescription");
            this.sepLine.AccessibleName = resources.GetString("sepLine.AccessibleName");
            this.sepLine.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("sepLine.Anchor")));
            this.sepLine.AutoScroll = ((bool)(resources.GetObject("sepLine.AutoScroll")));
            this.sepLine.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("sepLine.AutoScrollMargin")));
            this.sepLine.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("sepLine.AutoScrollMinSize")));
            this.sepLine.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("sepLine.BackgroundImage")));
            this.sepLine.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("sepLine.Dock")));
            this.sepLine.Enabled = ((bool)(resources.GetObject("sepLine.Enabled")));
            this.sepLine.Font = ((System.Drawing.Font)(resources.GetObject("sepLine.Font")));
            this.sepLine.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("sepLine.ImeMode")));
            this.sepLine.Location = ((System.Drawing.Point)(resources.GetObject("sepLine.Location")));
            this.sepLine.Name = "sepLine";
            this.sepLine.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.sepLine.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("sepLine.RightToLeft")));
            this.sepLine.Size = ((System.Drawing.Size)(resources.GetObject("sepLine.Size")));
            this.sepLine.TabIndex = ((int)(resources.GetObject("sepLine.TabIndex")));
            this.sepLine.TabStop = false;
            this.sepLine.Visible = ((bool)(resources.GetObject("sepLine.Visible")));
            // 
            // btnDetails
            // 
            this.btnDetails.AccessibleDescription = resources.GetString("btnDetails.AccessibleDescription");
            this.btnDetails.AccessibleName = resources.GetString("btnDetails.AccessibleName");
            this.btnDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnDetails.Anchor")));
            this.btnDetails.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnDetails.BackgroundImage")));
            this.btnDetails.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnDetails.Dock")));
            this.btnDetails.Enabled = ((bool)(resources.GetObject("btnDetails.Enabled")));
            this.btnDetails.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnDetails.FlatStyle")));
            this.btnDetails.Font = ((System.Drawing.Font)(resources.GetObject("btnDetails.Font")));
            this.btnDetails.Image = ((System.Drawing.Image)(resources.GetObject("btnDetails.Image")));
            this.btnDetails.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnDetails.ImageAlign")));
            this.btnDetails.ImageIndex = ((int)(resources.GetObject("btnDetails.ImageIndex")));
            this.btnDetails.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnDetails.ImeMode")));
            this.btnDetails.Location = ((System.Drawing.Point)(resources.GetObject("btnDetails.Location")));
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnDetails.RightToLeft")));
            this.btnDetails.Size = ((System.Drawing.Size)(resources.GetObject("btnDetails.Size")));
            this.btnDetails.TabIndex = ((int)(resources.GetObject("btnDetails.TabIndex")));
            this.btnDetails.Text = resources.GetString("btnDetails.Text");
            this.btnDetails.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnDetails.TextAlign")));
            this.btnDetails.Visible = ((bool)(resources.GetObject("btnDetails.Visible")));
            this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // btnOpenDir
            // 
            this.btnOpenDir.AccessibleDescription = resources.GetString("btnOpenDir.AccessibleDescription");
            this.btnOpenDir.AccessibleName = resources.GetString("btnOpenDir.AccessibleName");
            this.btnOpenDir.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnOpenDir.Anchor")));
            this.btnOpenDir.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnOpenDir.BackgroundImage")));
            this.btnOpenDir.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnOpenDir.Dock")));
            this.btnOpenDir.Enabled = ((bool)(resources.GetObject("btnOpenDir.Enabled")));
            this.btnOpenDir.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnOpenDir.FlatStyle")));
            this.btnOpenDir.Font = ((System.Drawing.Font)(resources.GetObject("btnOpenDir.Font")));
            this.btnOpenDir.Image = ((System.Drawing.Image)(resources.GetObject("btnOpenDir.Image")));
            this.btnOpenDir.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnOpenDir.ImageAlign")));
            this.btnOpenDir.ImageIndex = ((int)(resources.GetObject("btnOpenDir.ImageIndex")));
            this.btnOpenDir.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnOpenDir.ImeMode")));
            this.btnOpenDir.Location = ((System.Drawing.Point)(resources.GetObject("btnOpenDir.Location")));
            this.btnOpenDir.Name = "btnOpenDir";
            this.btnOpenDir.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnOpenDir.RightToLeft")));
            this.btnOpenDir.Size = ((System.Drawing.Size)(resources.GetObject("btnOpenDir.Size")));
            this.btnOpenDir.TabIndex = ((int)(resources.GetObject("btnOpenDir.TabIndex")));
            this.btnOpenDir.Text = resources.GetString("btnOpenDir.Text");
            this.btnOpenDir.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnOpenDir.TextAlign")));
            this.btnOpenDir.Visible = ((bool)(resources.GetObject("btnOpenDir.Visible")));
            this.btnOpenDir.Click += new System.EventHandler(this.btnOpenDir_Click);
            // 
            // btnClose
            // 
            this.btnClose.AccessibleDescription = resources.GetString("btnClose.AccessibleDescription");
            this.btnClose.AccessibleName = resources.GetString("btnClose.AccessibleName");
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnClose.Anchor")));
            this.btnClose.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnClose.BackgroundImage")));
            this.btnClose.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnClose.Dock")));
            this.btnClose.Enabled = ((bool)(resources.GetObject("btnClose.Enabled")));
            this.btnClose.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnClose.FlatStyle")));
            this.btnClose.Font = ((System.Drawing.Font)(resources.GetObject("btnClose.Font")));
            this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnClose.ImageAlign")));
            this.btnClose.ImageIndex = ((int)(resources.GetObject("btnClose.ImageIndex")));
            this.btnClose.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnClose.ImeMode")));
            this.btnClose.Location = ((System.Drawing.Point)(resources.GetObject("btnClose.Location")));
            this.btnClose.Name = "btnClose";
            this.btnClose.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnClose.RightToLeft")));
            this.btnClose.Size = ((System.Drawing.Size)(resources.GetObject("btnClose.Size")));
            this.btnClose.TabIndex = ((int)(resources.GetObject("btnClose.TabIndex")));
            this.btnClose.Text = resources.GetString("btnClose.Text");
            this.btnClose.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnClose.TextAlign")));
            this.btnClose.Visible = ((bool)(resources.GetObject("btnClose.Visible")));
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // frmReport
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(223)))), ((int)(((byte)(248)))));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnOpenDir);
            this.Controls.Add(this.btnDetails);
            this.Controls.Add(this.sepLine);
            this.Controls.Add(this.lblErrorsFilesText);
            this.Controls.Add(this.lblRecoveredFilesText);
            this.Controls.Add(this.lblOriginalPathIncludedText);
            this.Controls.Add(this.lblRecoveryDirText);
            this.Controls.Add(this.lblErrorsFiles);
            this.Controls.Add(this.lblRecoveredFiles);
            this.Controls.Add(this.lblOriginalPathIncluded);
            this.Controls.Add(this.lblRecoveryDir);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "frmReport";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.ResumeLayout(false);

        }
        #endregion
        #endregion

        #region Genrated Events
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.OnClose();
        }

        private void btnDetails_Click(object sender, System.EventArgs e)
        {
          // ShowDialog blocks until the details window is closed.
          new ReportDetails(_report, _aborted).ShowDialog();
        }

        private void btnOpenDir_Click(object sender, System.EventArgs e)
        {
            System.Diagnostics.ProcessStartInfo procInfo = new System.Diagnostics.ProcessStartInfo();
            // For "C:\Windows\system32", removing "system32" leaves "C:\Windows\", which gives
            // "C:\Windows\explorer.exe".
            procInfo.FileName = Environment.SystemDirectory.Replace("system32", string.Empty) + "explorer.exe";
            procInfo.Arguments = "/n,/e,";
            // The folder is quoted so paths with spaces stay one argument; if the folder is empty,
            // only the switches are passed.
            if (_report.RecoveryDirectory.Length > 0)
                procInfo.Arguments += string.Format("\"{0}\"", _report.RecoveryDirectory);
            System.Diagnostics.Process.Start(procInfo);
        }
        #endregion

    }
}
