namespace DorbeVex.LocalBackup
{
    partial class FrmRunWizard
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmRunWizard));
            this.ctmAdvanced = new System.Windows.Forms.ContextMenu();
            this.mnuMiscBackupSettings = new System.Windows.Forms.MenuItem();
            this.mnuAddModifyFileExclusionFilters = new System.Windows.Forms.MenuItem();
            this.btnAdvaced = new System.Windows.Forms.Button();
            this.ucLocalBackupWizard = new DorbeVex.Client.Library.UI.OldWizards.Local.LocalBackupWizard();
            this.wizardControl = new DorbeVex.Client.Library.UI.OldWizards.WizardControl();
            this.SuspendLayout();
            // 
            // ctmAdvanced
            // 
            this.ctmAdvanced.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuMiscBackupSettings,
            this.mnuAddModifyFileExclusionFilters});
            // 
            // mnuMiscBackupSettings
            // 
            this.mnuMiscBackupSettings.Index = 0;
            resources.ApplyResources(this.mnuMiscBackupSettings, "mnuMiscBackupSettings");
            this.mnuMiscBackupSettings.Click += new System.EventHandler(this.mnuMiscBackupSettings_Click);
            // 
            // mnuAddModifyFileExclusionFilters
            // 
            this.mnuAddModifyFileExclusionFilters.Index = 1;
            resources.ApplyResources(this.mnuAddModifyFileExclusionFilters, "mnuAddModifyFileExclusionFilters");
            this.mnuAddModifyFileExclusionFilters.Click += new System.EventHandler(this.mnuAddModifyFileExclusionFilters_Click);
            // 
            // btnAdvaced
            // 
            resources.ApplyResources(this.btnAdvaced, "btnAdvaced");
            this.btnAdvaced.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnAdvaced.Name = "btnAdvaced";
            this.btnAdvaced.Click += new System.EventHandler(this.btnAdvaced_Click);
            this.btnAdvaced.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnAdvaced_MouseDown);
            // 
            // ucLocalBackupWizard
            // 
            resources.ApplyResources(this.ucLocalBackupWizard, "ucLocalBackupWizard");
            this.ucLocalBackupWizard.BackColor = System.Drawing.Color.White;
            this.ucLocalBackupWizard.Name = "ucLocalBackupWizard";
            this.ucLocalBackupWizard.BackButtonFocus += new System.EventHandler(this.ucLocalBackupContainer_BackButtonFocus);
            this.ucLocalBackupWizard.ChangeBackButton += new DorbeVex.Client.Library.UI.OldWizards.ChangeButtonEventHandler(this.ucLocalBackupContainer_ChangeBackButton);
            this.ucLocalBackupWizard.ChangeCancelButton += new DorbeVex.Client.Library.UI.OldWizards.ChangeButtonEventHandler(this.ucLocalBackupContainer_ChangeCancelButton);
            this.ucLocalBackupWizard.ChangeNextButton += new DorbeVex.Client.Library.UI.OldWizards.ChangeButtonEventHandler(this.ucLocalBackupContainer_ChangeNextButton);
            this.ucLocalBackupWizard.Exit += new System.EventHandler(this.ucLocalBackupContainer_Exit);
            this.ucLocalBackupWizard.NextButtonFocus += new System.EventHandler(this.ucLocalBackupContainer_NextButtonFocus);
            this.ucLocalBackupWizard.WizardPageChanged += new DorbeVex.Client.Library.UI.OldWizards.Local.WizardPageChangedHandler(this.ucLocalBackupContainer_WizardPageChanged);
            this.ucLocalBackupWizard.WizardPageControlChanged += new DorbeVex.Client.Library.UI.OldWizards.Local.WizardPageControlChangedHandler(this.ShowControlSpecificInformation);
            // 
            // wizardControl
            // 
            this.wizardControl.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.wizardControl, "wizardControl");
            this.wizardControl.Name = "wizardControl";
            this.wizardControl.Load += new System.EventHandler(this.ucWizardContainer_Load);
            // 
            // FrmRunWizard
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.ucLocalBackupWizard);
            this.Controls.Add(this.btnAdvaced);
            this.Controls.Add(this.wizardControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FrmRunWizard";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.LocalBackupStepForm_FormClosing);
            this.Load += new System.EventHandler(this.FrmRunWizard_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ContextMenu ctmAdvanced;
        private System.Windows.Forms.MenuItem mnuMiscBackupSettings;
        private System.Windows.Forms.MenuItem mnuAddModifyFileExclusionFilters;
        private System.Windows.Forms.Button btnAdvaced;
        private DorbeVex.Client.Library.UI.OldWizards.Local.LocalBackupWizard ucLocalBackupWizard;
        private DorbeVex.Client.Library.UI.OldWizards.WizardControl wizardControl;
    }
}
