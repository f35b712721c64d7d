namespace DorbeVex.LocalBackup
{
    partial class BackupSummary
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BackupSummary));
            this.lblProtectedFilesAandFolders = new System.Windows.Forms.Label();
            this.radioButtonCloseApplication = new System.Windows.Forms.RadioButton();
            this.radioButtonGoToManageShedule = new System.Windows.Forms.RadioButton();
            this.radioButtonGoToHomePage = new System.Windows.Forms.RadioButton();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.checkBoxBackupNow = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblProtectedFilesAandFolders
            // 
            this.lblProtectedFilesAandFolders.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblProtectedFilesAandFolders, "lblProtectedFilesAandFolders");
            this.lblProtectedFilesAandFolders.Name = "lblProtectedFilesAandFolders";
            // 
            // radioButtonCloseApplication
            // 
            resources.ApplyResources(this.radioButtonCloseApplication, "radioButtonCloseApplication");
            this.radioButtonCloseApplication.Name = "radioButtonCloseApplication";
            this.radioButtonCloseApplication.UseVisualStyleBackColor = true;
            // 
            // radioButtonGoToManageShedule
            // 
            resources.ApplyResources(this.radioButtonGoToManageShedule, "radioButtonGoToManageShedule");
            this.radioButtonGoToManageShedule.Name = "radioButtonGoToManageShedule";
            this.radioButtonGoToManageShedule.UseVisualStyleBackColor = true;
            // 
            // radioButtonGoToHomePage
            // 
            resources.ApplyResources(this.radioButtonGoToHomePage, "radioButtonGoToHomePage");
            this.radioButtonGoToHomePage.Checked = true;
            this.radioButtonGoToHomePage.Name = "radioButtonGoToHomePage";
            this.radioButtonGoToHomePage.TabStop = true;
            this.radioButtonGoToHomePage.UseVisualStyleBackColor = true;
            // 
            // textBox1
            // 
            this.textBox1.AcceptsReturn = true;
            this.textBox1.AcceptsTab = true;
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.Name = "textBox1";
            // 
            // checkBoxBackupNow
            // 
            resources.ApplyResources(this.checkBoxBackupNow, "checkBoxBackupNow");
            this.checkBoxBackupNow.Checked = true;
            this.checkBoxBackupNow.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxBackupNow.Name = "checkBoxBackupNow";
            this.checkBoxBackupNow.UseVisualStyleBackColor = true;
            // 
            // BackupSummary
            // 
            this.Controls.Add(this.checkBoxBackupNow);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.radioButtonGoToHomePage);
            this.Controls.Add(this.radioButtonGoToManageShedule);
            this.Controls.Add(this.radioButtonCloseApplication);
            this.Controls.Add(this.lblProtectedFilesAandFolders);
            this.Name = "BackupSummary";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblProtectedFilesAandFolders;
        private System.Windows.Forms.RadioButton radioButtonCloseApplication;
        private System.Windows.Forms.RadioButton radioButtonGoToManageShedule;
        private System.Windows.Forms.RadioButton radioButtonGoToHomePage;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.CheckBox checkBoxBackupNow;
    }
}
