/*
 * Builds the summary step of a local backup wizard. LoadData splits the pipe-separated folder and
 * file lists into a ProtectManager backed by a file-system data provider. It then builds the
 * details text from the backup kind, schedule and name, and hands that text and the manager to the
 * WizardSummary base through SetDetailsFormat, UpdateDetails and FillFinishStep. GetResultType
 * converts between the base class's SelectedRadio index and the ResultType choice that tells the
 * wizard window where to go next. InitializeComponent adds one label and places inherited controls
 * using values from localized resources.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DorbeVex.Client.Library.Backup;
using DorbeVex.Client.Library.Core;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.Client.Library.UI.OldWizards.Online;
using DorbeVex.Common;
using VALSAFEN.Integration.Scheduler2;
using CalnoNo.TreeView;

namespace DorbeVex.Client.Library.UI.OldWizards.Local {
    /// <summary>
    /// Represents Summary step at Local Backup Wizard (possible results to continue with).
    /// </summary>
    public class LocalWizardSummary : WizardSummary {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblProtectedFilesAandFolders;

        /// <summary>
        /// Each value equals the SelectedRadio index that GetResultType maps it to and from: 0, 1
        /// and 2.
        /// </summary>
        public enum ResultType {
            /// <summary>
            /// Instructs wizard main window to close.
            /// </summary>
            CloseApplication = 0,
            /// <summary>
            /// Instructs wizard main window to navigate to the Manage Schedule dialog.
            /// </summary>
            GoToManageShedule = 1,
            /// <summary>
            /// Instructs wizard main window to navigate to the main dialog.
            /// </summary>
            GoToHomePage = 2,
        }

        /// <summary>
        /// Create a LocalWizardSummary instance.
        /// </summary>
        public LocalWizardSummary() {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Loads protected dir and files, generate text messages depends on protected lists and export text messages.
        /// </summary>
        /// <param name="folderList">list of selected folders.</param>
        /// <param name="fileList">list of selected files.</param>
        /// <param name="isIncremental">flag of full or incremental backup.</param>
        /// <param name="backupName">backup name.</param>
        /// <param name="scheduleTime">schedule time.</param>  
        public void LoadData(string folderList, string fileList, int isIncremental, string backupName, TaskTimeBase scheduleTime) {
            //load protected data
            var manager = new ProtectManager();
            manager.DataProvider = new FSDataProvider();

            // A null folderList throws here. String.Split on an empty string returns one empty
            // element, so AddProtectDir is still called once, with an empty string.
            string[] folders = folderList.Split('|');
            foreach (string item in folders) {
                manager.AddProtectDir(item);
            }

            // Split the same way as the folders, so "a.txt|b.txt" gives two AddProtectFile calls.
            string[] files = fileList.Split('|');
            foreach (string item in files) {
                manager.AddProtectFile(item, false);
            }

            //get detailed information
            string article = scheduleTime != null && scheduleTime.TaskFrequency == Frequency.Manually ? Resources.LocalWizardSummary_Article_An : Resources.LocalWizardSummary_Article_A;
            // A manual schedule takes the LocalWizardSummary_Article_An text and any other
            // schedule takes the _A text. The chosen article is prefixed to the schedule text
            // inside GetDetailsFormat. The method is virtual, so a subclass can supply its own
            // wording.
            string detailsFormat = GetDetailsFormat(isIncremental, scheduleTime, article, backupName);
            // The format is stored before UpdateDetails runs, so the refresh shows the new text.
            SetDetailsFormat(detailsFormat);
            UpdateDetails();

            //output text message
            FillFinishStep(manager);
        }

        /// <summary>
        /// Picks a resource by isIncremental (0, 1 or 2) and by whether a schedule exists; any
        /// other value yields an empty string. Placeholders are filled with String.Replace rather
        /// than String.Format, so other braces in the resource text cause no error. For example,
        /// with isIncremental 2, a schedule and backupName "Docs", {0} becomes the article plus
        /// scheduleTime.ToString() and {1} becomes "Docs".
        /// </summary>
        protected virtual string GetDetailsFormat(int isIncremental, TaskTimeBase scheduleTime, string article, string backupName) {
            switch (isIncremental) {
                case 0:
                    if (scheduleTime == null) {
                        return Resources.LocalWizardSummary_SummaryNotIncremantal.Replace("{0}", backupName);
                    }
                    return Resources.LocalWizardSummary_SummaryNotIncremantalWithSchedule.Replace("{0}", article + scheduleTime.ToString()).Replace("{1}", backupName);
                case 1:
                    if (scheduleTime == null) {
                        return Resources.LocalWizardSummary_SummaryIncremantalFull.Replace("{0}", backupName);
                    }
                    return Resources.LocalWizardSummary_SummaryIncremantalFullWithSchedule.Replace("{0}", article + scheduleTime.ToString()).Replace("{1}", backupName);
                case 2:
                    if (scheduleTime == null) {
                        return Resources.LocalWizardSummary_SummaryIncremantal.Replace("{0}", backupName);
                    }
                    return Resources.LocalWizardSummary_SummaryIncremantalWithSchedule.Replace("{0}", article + scheduleTime.ToString()).Replace("{1}", backupName);
                default:
                    return string.Empty;

            }
        }

        /// <summary>
        /// WhatNext option defines how wizard must be continued.
        /// </summary>
        public ResultType GetResultType {
            // Reads the base class's radio index; any index other than 0, 1 or 2 throws
            // NotSupportedException.
            get {
                switch (SelectedRadio) {
                    case 0:
                        return ResultType.CloseApplication;
                    case 1:
                        return ResultType.GoToManageShedule;
                    case 2:
                        return ResultType.GoToHomePage;
                    default:
                        throw new NotSupportedException();
                }
            }
            // Inverse of the getter; an enum value outside the three named ones, for example one
            // cast from an int, throws NotSupportedException.
            set {
                switch (value) {
                    case ResultType.CloseApplication:
                        SelectedRadio = 0;
                        return;
                    case ResultType.GoToManageShedule:
                        SelectedRadio = 1;
                        return;
                    case ResultType.GoToHomePage:
                        SelectedRadio = 2;
                        return;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Supplies the localized caption the base class uses for its second radio option.
        /// </summary>
        protected override string SecondRadioText {
            get {
                return Resources.LocalWizardSummary_SecondRadioText;
            }
        }

        /// <summary>
        /// Layout values for this type are read through a ResourceManager, so each culture can
        /// place the controls differently. Calling SetChildIndex with 0 for each control in turn
        /// moves each one to the front, so chkRunNow, the last one moved, ends up frontmost. Layout
        /// is suspended until every property is set.
        /// </summary>
        private void InitializeComponent() {
            var resources = new System.Resources.ResourceManager(typeof(LocalWizardSummary));
            this.lblProtectedFilesAandFolders = new System.Windows.Forms.Label();
            this.pctBackground.SuspendLayout();
            this.pnlControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblDetails
            // 
            this.lblDetails.Location = ((System.Drawing.Point)(resources.GetObject("lblDetails.Location")));
            this.lblDetails.Name = "lblDetails";
            this.lblDetails.Size = ((System.Drawing.Size)(resources.GetObject("lblDetails.Size")));
            // 
            // lvwProtectList
            // 
            this.lvwProtectList.Location = ((System.Drawing.Point)(resources.GetObject("lvwProtectList.Location")));
            this.lvwProtectList.Name = "lvwProtectList";
            this.lvwProtectList.Size = ((System.Drawing.Size)(resources.GetObject("lvwProtectList.Size")));
            // 
            // pctBackground
            // 
            this.pctBackground.Controls.Add(this.lblProtectedFilesAandFolders);
            this.pctBackground.Name = "pctBackground";
            this.pctBackground.Size = ((System.Drawing.Size)(resources.GetObject("pctBackground.Size")));
            this.pctBackground.Controls.SetChildIndex(this.lblProtectedFilesAandFolders, 0);
            this.pctBackground.Controls.SetChildIndex(this.lblDetails, 0);
            this.pctBackground.Controls.SetChildIndex(this.lvwProtectList, 0);
            this.pctBackground.Controls.SetChildIndex(this.pnlControls, 0);
            this.pctBackground.Controls.SetChildIndex(this.chkRunNow, 0);
            // 
            // rdoWizard
            // 
            this.rdoWizard.Name = "rdoWizard";
            // 
            // rdoClassic
            // 
            this.rdoClassic.Name = "rdoClassic";
            // 
            // rdoCloseValsafen
            // 
            this.rdoCloseValsafen.Name = "rdoCloseValsafen";
            // 
            // chkRunNow
            // 
            this.chkRunNow.Location = ((System.Drawing.Point)(resources.GetObject("chkRunNow.Location")));
            this.chkRunNow.Name = "chkRunNow";
            // 
            // pnlControls
            // 
            this.pnlControls.Location = ((System.Drawing.Point)(resources.GetObject("pnlControls.Location")));
            this.pnlControls.Name = "pnlControls";
            // 
            // lblProtectedFilesAandFolders
            // 
            this.lblProtectedFilesAandFolders.AccessibleDescription = resources.GetString("lblProtectedFilesAandFolders.AccessibleDescription");
            this.lblProtectedFilesAandFolders.AccessibleName = resources.GetString("lblProtectedFilesAandFolders.AccessibleName");
            this.lblProtectedFilesAandFolders.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblProtectedFilesAandFolders.Anchor")));
            this.lblProtectedFilesAandFolders.AutoSize = ((bool)(resources.GetObject("lblProtectedFilesAandFolders.AutoSize")));
            this.lblProtectedFilesAandFolders.BackColor = System.Drawing.Color.Transparent;
            this.lblProtectedFilesAandFolders.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblProtectedFilesAandFolders.Dock")));
            this.lblProtectedFilesAandFolders.Enabled = ((bool)(resources.GetObject("lblProtectedFilesAandFolders.Enabled")));
            this.lblProtectedFilesAandFolders.Font = ((System.Drawing.Font)(resources.GetObject("lblProtectedFilesAandFolders.Font")));
            this.lblProtectedFilesAandFolders.Image = ((System.Drawing.Image)(resources.GetObject("lblProtectedFilesAandFolders.Image")));
            this.lblProtectedFilesAandFolders.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblProtectedFilesAandFolders.ImageAlign")));
            this.lblProtectedFilesAandFolders.ImageIndex = ((int)(resources.GetObject("lblProtectedFilesAandFolders.ImageIndex")));
            this.lblProtectedFilesAandFolders.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblProtectedFilesAandFolders.ImeMode")));
            this.lblProtectedFilesAandFolders.Location = ((System.Drawing.Point)(resources.GetObject("lblProtectedFilesAandFolders.Location")));
            this.lblProtectedFilesAandFolders.Name = "lblProtectedFilesAandFolders";
            this.lblProtectedFilesAandFolders.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblProtectedFilesAandFolders.RightToLeft")));
            this.lblProtectedFilesAandFolders.Size = ((System.Drawing.Size)(resources.GetObject("lblProtectedFilesAandFolders.Size")));
            this.lblProtectedFilesAandFolders.TabIndex = ((int)(resources.GetObject("lblProtectedFilesAandFolders.TabIndex")));
            this.lblProtectedFilesAandFolders.Text = resources.GetString("lblProtectedFilesAandFolders.Text");
            this.lblProtectedFilesAandFolders.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblProtectedFilesAandFolders.TextAlign")));
            this.lblProtectedFilesAandFolders.Visible = ((bool)(resources.GetObject("lblProtectedFilesAandFolders.Visible")));
            // 
            // LocalWizardSummary
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "LocalWizardSummary";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.pctBackground.ResumeLayout(false);
            this.pnlControls.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // The components container is released only on an explicit Dispose and only when it is
            // not null; base cleanup always runs afterwards.
            if (disposing)
                if (components != null) components.Dispose();
            base.Dispose(disposing);
        }
    }
}
