/*
 * Shows the summary of a finished recovery, taken from a core recovery report. The constructor
 * copies the target directory, the folder-structure flag and the two counts into labels once, so
 * later changes to the report are not shown. The buttons open the directory, show a details dialog
 * built from the same report and abort flag, or raise Close so the host can remove the control.
 */
using System;
using System.Windows.Forms;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI.UserControls
{
    /// <summary>
    /// Restore Complete UserControl.
    /// </summary>
    public class RecoveryReport : UserControl
    {
        #region Fields

        private System.ComponentModel.Container components = null;
        private readonly bool aborted;
        private readonly Core.Recovery.RecoveryReport report;
        private DorbeVex.Client.Library.UI.Controls.SeparatorLine sepLine;
        private System.Windows.Forms.Label lblRecoveryDir;
        private System.Windows.Forms.Label lblOriginalPathIncluded;
        private System.Windows.Forms.Label lblErrorsFiles;
        private System.Windows.Forms.Label lblRecoveredFiles;
        private System.Windows.Forms.Label lblErrorsFilesText;
        private System.Windows.Forms.Label lblRecoveredFilesText;
        private System.Windows.Forms.Label lblOriginalPathIncludedText;
        private System.Windows.Forms.Label lblRecoveryDirText;
        private DorbeVex.Client.Library.UI.Controls.ColorButton btnOpenDir;
        private DorbeVex.Client.Library.UI.Controls.ColorButton btnDetails;
        private DorbeVex.Client.Library.UI.Controls.ColorButton btnClose;

        #endregion

        #region  Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RecoveryReport"/> class.
        /// </summary>
        /// <param name="recoveryReport">The restore report.</param>
        /// <param name="aborted">if set to <c>true</c> [aborted].</param>
        public RecoveryReport(Core.Recovery.RecoveryReport recoveryReport, bool aborted)
        {
            // Must run first, because the labels set below are only created here.
            InitializeComponent();
            
            report = recoveryReport;
            this.aborted = aborted;

            lblRecoveryDirText.Text = report.RecoveryDirectory;
            lblOriginalPathIncludedText.Text = report.PathInclude ? Common.Resources.RecoverProgress_Yes : Common.Resources.RecoverProgress_No;
            lblRecoveredFilesText.Text = report.SuccessfullyCount.ToString();
            // ErrorsCount starts at the total given to the core report and drops by one for each
            // recovered file, so with 10 files and 7 recovered it shows 3, whatever the error list
            // holds.
            lblErrorsFilesText.Text = report.ErrorsCount.ToString();
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when this instance is closed.
        /// </summary>
        public event EventHandler Close;

        #endregion

        #region Event handlers

        private void btnClose_Click(object sender, EventArgs e)
        {
            InvokeOnClose();
        }

        private void btnDetails_Click(object sender, EventArgs e)
        {
            // The using block disposes the dialog once ShowDialog returns.
            using (FrmReportDetails formReportDetails = new FrmReportDetails(report, aborted))
            {
                // When the control sits in a form, the dialog is owned by that form and takes its
                // icon; otherwise it is shown with no owner.
                if (ParentForm != null)
                {
                    formReportDetails.Icon = ParentForm.Icon;
                    formReportDetails.ShowDialog(ParentForm);
                }
                else
                   formReportDetails.ShowDialog();
            }
        }

        private void btnOpenDir_Click(object sender, EventArgs e)
        {
            // Passes the same directory that the first label shows.
            ProcessManager.RunExplorerProcess(report.RecoveryDirectory);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

                // components stays null unless designer code assigns it, so the check avoids a
                // null call.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods

        private void InvokeOnClose()
        {
            // With no subscribers the event is null, so clicking Close does nothing.
            if (Close != null)
                Close(this, EventArgs.Empty);
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.lblRecoveryDir = new System.Windows.Forms.Label();
            this.lblOriginalPathIncluded = new System.Windows.Forms.Label();
            this.lblErrorsFiles = new System.Windows.Forms.Label();
            this.lblRecoveredFiles = new System.Windows.Forms.Label();
            this.lblErrorsFilesText = new System.Windows.Forms.Label();
            this.lblRecoveredFilesText = new System.Windows.Forms.Label();
            this.lblOriginalPathIncludedText = new System.Windows.Forms.Label();
            this.lblRecoveryDirText = new System.Windows.Forms.Label();
            this.sepLine = new DorbeVex.Client.Library.UI.Controls.SeparatorLine();
            this.btnOpenDir = new DorbeVex.Client.Library.UI.Controls.ColorButton();
            this.btnDetails = new DorbeVex.Client.Library.UI.Controls.ColorButton();
            this.btnClose = new DorbeVex.Client.Library.UI.Controls.ColorButton();
            this.SuspendLayout();
            // 
            // lblRecoveryDir
            // 
            this.lblRecoveryDir.AutoSize = true;
            this.lblRecoveryDir.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblRecoveryDir.Location = new System.Drawing.Point(10, 8);
            this.lblRecoveryDir.Name = "lblRecoveryDir";
            this.lblRecoveryDir.Size = new System.Drawing.Size(82, 13);
            this.lblRecoveryDir.TabIndex = 1;
            this.lblRecoveryDir.Text = "Recovery path:";
            this.lblRecoveryDir.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblOriginalPathIncluded
            // 
            this.lblOriginalPathIncluded.AutoSize = true;
            this.lblOriginalPathIncluded.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblOriginalPathIncluded.Location = new System.Drawing.Point(10, 36);
            this.lblOriginalPathIncluded.Name = "lblOriginalPathIncluded";
            this.lblOriginalPathIncluded.Size = new System.Drawing.Size(156, 13);
            this.lblOriginalPathIncluded.TabIndex = 2;
            this.lblOriginalPathIncluded.Text = "Restored with folder structure:";
            this.lblOriginalPathIncluded.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblErrorsFiles
            // 
            this.lblErrorsFiles.AutoSize = true;
            this.lblErrorsFiles.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblErrorsFiles.Location = new System.Drawing.Point(10, 92);
            this.lblErrorsFiles.Name = "lblErrorsFiles";
            this.lblErrorsFiles.Size = new System.Drawing.Size(95, 13);
            this.lblErrorsFiles.TabIndex = 4;
            this.lblErrorsFiles.Text = "Unrecovered files:";
            this.lblErrorsFiles.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblRecoveredFiles
            // 
            this.lblRecoveredFiles.AutoSize = true;
            this.lblRecoveredFiles.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblRecoveredFiles.Location = new System.Drawing.Point(10, 64);
            this.lblRecoveredFiles.Name = "lblRecoveredFiles";
            this.lblRecoveredFiles.Size = new System.Drawing.Size(143, 13);
            this.lblRecoveredFiles.TabIndex = 3;
            this.lblRecoveredFiles.Text = "Successfully recovered files:";
            this.lblRecoveredFiles.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblErrorsFilesText
            // 
            this.lblErrorsFilesText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblErrorsFilesText.AutoSize = true;
            this.lblErrorsFilesText.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblErrorsFilesText.ForeColor = System.Drawing.Color.DarkRed;
            this.lblErrorsFilesText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblErrorsFilesText.Location = new System.Drawing.Point(175, 92);
            this.lblErrorsFilesText.Name = "lblErrorsFilesText";
            this.lblErrorsFilesText.Size = new System.Drawing.Size(80, 13);
            this.lblErrorsFilesText.TabIndex = 8;
            this.lblErrorsFilesText.Text = "<error files>";
            // 
            // lblRecoveredFilesText
            // 
            this.lblRecoveredFilesText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblRecoveredFilesText.AutoSize = true;
            this.lblRecoveredFilesText.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblRecoveredFilesText.ForeColor = System.Drawing.Color.Navy;
            this.lblRecoveredFilesText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblRecoveredFilesText.Location = new System.Drawing.Point(175, 64);
            this.lblRecoveredFilesText.Name = "lblRecoveredFilesText";
            this.lblRecoveredFilesText.Size = new System.Drawing.Size(95, 13);
            this.lblRecoveredFilesText.TabIndex = 7;
            this.lblRecoveredFilesText.Text = "<success files>";
            this.lblRecoveredFilesText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblOriginalPathIncludedText
            // 
            this.lblOriginalPathIncludedText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblOriginalPathIncludedText.AutoSize = true;
            this.lblOriginalPathIncludedText.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblOriginalPathIncludedText.ForeColor = System.Drawing.Color.Navy;
            this.lblOriginalPathIncludedText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblOriginalPathIncludedText.Location = new System.Drawing.Point(175, 36);
            this.lblOriginalPathIncludedText.Name = "lblOriginalPathIncludedText";
            this.lblOriginalPathIncludedText.Size = new System.Drawing.Size(141, 13);
            this.lblOriginalPathIncludedText.TabIndex = 6;
            this.lblOriginalPathIncludedText.Text = "<with folder structure>";
            this.lblOriginalPathIncludedText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblRecoveryDirText
            // 
            this.lblRecoveryDirText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblRecoveryDirText.AutoSize = true;
            this.lblRecoveryDirText.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.lblRecoveryDirText.ForeColor = System.Drawing.Color.Navy;
            this.lblRecoveryDirText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblRecoveryDirText.Location = new System.Drawing.Point(175, 8);
            this.lblRecoveryDirText.Name = "lblRecoveryDirText";
            this.lblRecoveryDirText.Size = new System.Drawing.Size(105, 13);
            this.lblRecoveryDirText.TabIndex = 5;
            this.lblRecoveryDirText.Text = "<recovery path>";
            this.lblRecoveryDirText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // sepLine
            // 
            this.sepLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.sepLine.Location = new System.Drawing.Point(8, 122);
            this.sepLine.Name = "sepLine";
            this.sepLine.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.sepLine.Size = new System.Drawing.Size(394, 2);
            this.sepLine.TabIndex = 9;
            this.sepLine.TabStop = false;
            // 
            // btnOpenDir
            // 
            this.btnOpenDir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOpenDir.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.btnOpenDir.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnOpenDir.Location = new System.Drawing.Point(146, 136);
            this.btnOpenDir.Name = "btnOpenDir";
            this.btnOpenDir.Size = new System.Drawing.Size(82, 25);
            this.btnOpenDir.TabIndex = 16;
            this.btnOpenDir.Text = "Open folder";
            this.btnOpenDir.UseVisualStyleBackColor = true;
            this.btnOpenDir.Click += new System.EventHandler(this.btnOpenDir_Click);
            // 
            // btnDetails
            // 
            this.btnDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDetails.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.btnDetails.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnDetails.Location = new System.Drawing.Point(233, 136);
            this.btnDetails.Name = "btnDetails";
            this.btnDetails.Size = new System.Drawing.Size(82, 25);
            this.btnDetails.TabIndex = 17;
            this.btnDetails.Text = "Details";
            this.btnDetails.UseVisualStyleBackColor = true;
            this.btnDetails.Click += new System.EventHandler(this.btnDetails_Click);
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.btnClose.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnClose.Location = new System.Drawing.Point(320, 136);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(82, 25);
            this.btnClose.TabIndex = 18;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // RecoveryReport
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnDetails);
            this.Controls.Add(this.btnOpenDir);
            this.Controls.Add(this.sepLine);
            this.Controls.Add(this.lblErrorsFilesText);
            this.Controls.Add(this.lblRecoveredFilesText);
            this.Controls.Add(this.lblOriginalPathIncludedText);
            this.Controls.Add(this.lblRecoveryDirText);
            this.Controls.Add(this.lblErrorsFiles);
            this.Controls.Add(this.lblRecoveredFiles);
            this.Controls.Add(this.lblOriginalPathIncluded);
            this.Controls.Add(this.lblRecoveryDir);
            this.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.Name = "RecoveryReport";
            this.Size = new System.Drawing.Size(410, 168);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
