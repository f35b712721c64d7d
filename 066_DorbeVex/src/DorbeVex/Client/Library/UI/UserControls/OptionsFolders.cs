/*
 * A settings page lets the user pick four folders (local backup, recovery, temporary work files
 * and cache) and writes them back to the account's user settings. The constructor builds the
 * controls, then copies the current settings into four read-only text boxes. A folder can change
 * only through a browse button, which opens a folder dialog seeded with that box's current path.
 * Nothing reaches the settings until the host calls EndEdit, which copies all four boxes over,
 * creates the temp and cache folders if absent, and saves. CancelEdit reloads the boxes from the
 * settings, dropping picks not yet committed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI.UserControls
{
    public class OptionsFolders : UserControl, IEditableObject
    {
        /// <summary>
        /// Shared settings object of the current account; it stays null when the control is built
        /// in the designer, because the constructor returns before reading it.
        /// </summary>
        private Common.UserSettings settings = null;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Label lblHeader;
        private DorbeVex.Client.Library.UI.Controls.ColorButton BtnLocalBackupLocation;
        private System.Windows.Forms.Label lblLocalBackupLocation;
        private DorbeVex.Client.Library.UI.Controls.ColorButton BtnRecoveryLocation;
        private System.Windows.Forms.Label lblPreRecoveryFiles;
        private DorbeVex.Client.Library.UI.Controls.ColorButton BtnTempFilesLocation;
        private System.Windows.Forms.Label lblTempFilesLocation;
        private DorbeVex.Client.Library.UI.Controls.ColorButton BtnCacheFilesLocation;
        private System.Windows.Forms.Label lblCacheFilesLocation;
        private TextBox txtLocalBackupLocation;
        private TextBox txtCacheFilesLocation;
        private TextBox txtTempFilesLocation;
        private TextBox txtRecoveryLocation;
        private Panel panel7;
        private Panel panel8;
        private Panel panel9;
        private Panel panel10;

        /// <summary>
        /// Order matters: initComponent must create the text boxes before loadSettings fills them,
        /// and the designer check comes before Global.Account is read, so the designer never
        /// reaches the live account.
        /// </summary>
        public OptionsFolders()
        {
            initComponent();
            
            // Check that we are not just in the designer!
            if (Common.DesignerDetector.IsComponentInDesignMode(this))
                return;

            this.settings = Global.Account.Settings;

            // Load the settings the first time
            this.loadSettings();

            this.BtnLocalBackupLocation.Focus();
        }

        /// <summary>
        /// Copies the four folder paths from the settings into the text boxes; it runs at
        /// construction and again from CancelEdit to discard picks made since the last EndEdit.
        /// </summary>
        private void loadSettings()
        {
            this.txtLocalBackupLocation.Text = settings.FolderLocalBackup;
            this.txtRecoveryLocation.Text = settings.FolderRecovery;
            this.txtTempFilesLocation.Text = settings.FolderTemp;
            this.txtCacheFilesLocation.Text = settings.FolderCache;
        }

        /// <summary>
        /// Wired to BtnCacheFilesLocation, which sits in panel8 beside the recovery box; the chosen
        /// path is stored as is, and a cancelled dialog leaves the box untouched.
        /// </summary>
        private void ChangeFolder_Recovery(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();

            // The finally block disposes the dialog even if ShowDialog throws.
            try
            {
                dialog.SelectedPath = this.txtRecoveryLocation.Text;

                if (DialogResult.OK == dialog.ShowDialog(this))
                    this.txtRecoveryLocation.Text = dialog.SelectedPath;
            }
            finally
            {
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Wired to BtnRecoveryLocation, which sits in panel10 beside the cache box. Unlike the
        /// recovery pick, the result is a subfolder named after the application: if ApplicationName
        /// were "App" and the user chose D:\Work, the box would read D:\Work\AppCache.
        /// </summary>
        private void ChangeFolder_Cache(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            try
            {
                dialog.SelectedPath = this.txtCacheFilesLocation.Text;
                
                if (DialogResult.OK == dialog.ShowDialog(this))
                    txtCacheFilesLocation.Text = Path.Combine(dialog.SelectedPath, Common.ApplicationSettings.ApplicationName + "Cache");
            }
            finally
            {
                dialog.Dispose();
            }
        }

        #region IEditableObject Members

        /// <summary>
        /// Left empty because nothing is written to the settings before EndEdit, so there is no
        /// state to snapshot.
        /// </summary>
        public void BeginEdit()
        {
        }

        /// <summary>
        /// Restores the boxes from the settings object, which still holds the values committed by
        /// the last EndEdit, or the original ones if none was made.
        /// </summary>
        public void CancelEdit()
        {
            loadSettings();
        }

        /// <summary>
        /// Commit order: copy the boxes into the settings, make sure the temp and cache folders
        /// exist, then persist; the backup and recovery folders are stored without being created.
        /// </summary>
        public void EndEdit()
        {
            this.settings.FolderLocalBackup = this.txtLocalBackupLocation.Text;
            this.settings.FolderRecovery = this.txtRecoveryLocation.Text;
            this.settings.FolderTemp = this.txtTempFilesLocation.Text;
            this.settings.FolderCache = this.txtCacheFilesLocation.Text;

            // Directory.CreateDirectory throws on an empty or malformed path; if it does, the
            // settings object already holds the new values but Save is never reached.
            if (!System.IO.Directory.Exists(this.settings.FolderTemp))
                System.IO.Directory.CreateDirectory(this.settings.FolderTemp);
            if (!System.IO.Directory.Exists(this.settings.FolderCache))
                System.IO.Directory.CreateDirectory(this.settings.FolderCache);

            this.settings.Save();
        }

        #endregion

        /// <summary>
        /// Releases the component container when disposing from code, then lets the base class
        /// dispose its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the layout by hand: each folder row is a 58-pixel panel holding a label, a
        /// read-only text box and a "..." browse button.
        /// </summary>
        private void initComponent()
        {
            panel6 = new Panel();
			lblHeader = new Label();
			lblLocalBackupLocation = new Label();
			lblCacheFilesLocation = new Label();
			lblTempFilesLocation = new Label();
			lblPreRecoveryFiles = new Label();
			txtLocalBackupLocation = new TextBox();
			txtCacheFilesLocation = new TextBox();
			txtTempFilesLocation = new TextBox();
			txtRecoveryLocation = new TextBox();
			panel7 = new Panel();
			BtnLocalBackupLocation = new ColorButton();
			panel8 = new Panel();
			BtnCacheFilesLocation = new ColorButton();
			panel9 = new Panel();
			BtnTempFilesLocation = new ColorButton();
			panel10 = new Panel();
			BtnRecoveryLocation = new ColorButton();
			// Layout is suspended on every panel and on the control itself, so the many property
			// changes below are applied in one pass at the ResumeLayout calls at the end.
			panel7.SuspendLayout();
			panel8.SuspendLayout();
			panel9.SuspendLayout();
			panel10.SuspendLayout();
			SuspendLayout();
			
			// A one-pixel gray rule docked under the 30-pixel header, which is why it sits at y=30
			// and the first row at y=31.
			panel6.BackColor = Color.Gray;
			panel6.Dock = DockStyle.Top;
			panel6.Location = new Point(0, 30);
			panel6.Name = "panel6";
			panel6.Size = new Size(419, 1);
			panel6.TabIndex = 20;
			
			lblHeader.Dock = DockStyle.Top;
			lblHeader.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Bold);
			lblHeader.ImeMode = ImeMode.NoControl;
			lblHeader.Location = new Point(0, 0);
			lblHeader.Name = "lblHeader";
			lblHeader.Size = new Size(419, 30);
			lblHeader.TabIndex = 19;
			lblHeader.Text = "Set your preferred folder locations";
			lblHeader.TextAlign = ContentAlignment.MiddleLeft;
			
			lblLocalBackupLocation.AutoSize = true;
			lblLocalBackupLocation.BackColor = Color.Transparent;
			lblLocalBackupLocation.ImeMode = ImeMode.NoControl;
			lblLocalBackupLocation.Location = new Point(13, 9);
			lblLocalBackupLocation.Name = "lblLocalBackupLocation";
			lblLocalBackupLocation.Size = new Size(85, 13);
			lblLocalBackupLocation.TabIndex = 21;
			lblLocalBackupLocation.Text = "Backup locations";
			lblLocalBackupLocation.TextAlign = ContentAlignment.MiddleLeft;
			
			lblCacheFilesLocation.AutoSize = true;
			lblCacheFilesLocation.BackColor = Color.Transparent;
			lblCacheFilesLocation.ImeMode = ImeMode.NoControl;
			lblCacheFilesLocation.Location = new Point(13, 9);
			lblCacheFilesLocation.Name = "lblCacheFilesLocation";
			lblCacheFilesLocation.Size = new Size(66, 13);
			lblCacheFilesLocation.TabIndex = 24;
			lblCacheFilesLocation.Text = "Cache files";
			lblCacheFilesLocation.TextAlign = ContentAlignment.MiddleLeft;
			
			lblTempFilesLocation.AutoSize = true;
			lblTempFilesLocation.BackColor = Color.Transparent;
			lblTempFilesLocation.ImeMode = ImeMode.NoControl;
			lblTempFilesLocation.Location = new Point(13, 9);
			lblTempFilesLocation.Name = "lblTempFilesLocation";
			lblTempFilesLocation.Size = new Size(104, 13);
			lblTempFilesLocation.TabIndex = 27;
			lblTempFilesLocation.Text = "Temporary work files";
			lblTempFilesLocation.TextAlign = ContentAlignment.MiddleLeft;
			
			lblPreRecoveryFiles.AutoSize = true;
			lblPreRecoveryFiles.BackColor = Color.Transparent;
			lblPreRecoveryFiles.ImeMode = ImeMode.NoControl;
			lblPreRecoveryFiles.Location = new Point(13, 9);
			lblPreRecoveryFiles.Name = "lblPreRecoveryFiles";
			lblPreRecoveryFiles.Size = new Size(70, 13);
			lblPreRecoveryFiles.TabIndex = 37;
			lblPreRecoveryFiles.Text = "Recovery files";
			lblPreRecoveryFiles.TextAlign = ContentAlignment.MiddleLeft;
			
			// Anchoring left and right stretches the box with the control's width, while the
			// buttons stay at the right edge: 16 + 361 = 377 leaves room for the 24-pixel button
			// at x=388, which ends at 412 inside the 419-pixel width.
			txtLocalBackupLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txtLocalBackupLocation.BackColor = Color.White;
			txtLocalBackupLocation.Location = new Point(16, 27);
			txtLocalBackupLocation.Margin = new Padding(21, 3, 3, 3);
			txtLocalBackupLocation.Name = "txtLocalBackupLocation";
			txtLocalBackupLocation.ReadOnly = true;
			txtLocalBackupLocation.Size = new Size(361, 20);
			txtLocalBackupLocation.TabIndex = 39;

            txtCacheFilesLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txtCacheFilesLocation.BackColor = Color.White;
			txtCacheFilesLocation.Location = new Point(16, 27);
			txtCacheFilesLocation.Name = "txtCacheFilesLocation";
			txtCacheFilesLocation.ReadOnly = true;
			txtCacheFilesLocation.Size = new Size(361, 20);
			txtCacheFilesLocation.TabIndex = 40;
			
			txtTempFilesLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txtTempFilesLocation.BackColor = Color.White;
			txtTempFilesLocation.Location = new Point(16, 27);
			txtTempFilesLocation.Name = "txtTempFilesLocation";
			txtTempFilesLocation.ReadOnly = true;
			txtTempFilesLocation.Size = new Size(361, 20);
			txtTempFilesLocation.TabIndex = 42;
			
			txtRecoveryLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txtRecoveryLocation.BackColor = Color.White;
			txtRecoveryLocation.Location = new Point(16, 27);
			txtRecoveryLocation.Name = "txtRecoveryLocation";
			txtRecoveryLocation.ReadOnly = true;
			txtRecoveryLocation.Size = new Size(361, 20);
			txtRecoveryLocation.TabIndex = 43;

			panel7.Controls.Add(lblLocalBackupLocation);
			panel7.Controls.Add(BtnLocalBackupLocation);
			panel7.Controls.Add(txtLocalBackupLocation);
			panel7.Dock = DockStyle.Top;
			panel7.Location = new Point(0, 31);
			panel7.Name = "panel7";
			panel7.Size = new Size(419, 58);
			panel7.TabIndex = 47;
			
			BtnLocalBackupLocation.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			BtnLocalBackupLocation.AutoEllipsis = true;
			BtnLocalBackupLocation.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Pixel);
			BtnLocalBackupLocation.Location = new Point(388, 27);
			BtnLocalBackupLocation.Name = "BtnLocalBackupLocation";
			BtnLocalBackupLocation.Size = new Size(24, 20);
			BtnLocalBackupLocation.TabIndex = 1;
			BtnLocalBackupLocation.Text = "...";
			// The backup handler stores the chosen path unchanged, as ChangeFolder_Recovery does.
			BtnLocalBackupLocation.Click += new EventHandler(delegate(object sender, System.EventArgs e) {
				FolderBrowserDialog dialog = new FolderBrowserDialog();

				try
				{
					dialog.SelectedPath = this.txtLocalBackupLocation.Text;

					if (DialogResult.OK == dialog.ShowDialog(this))
						this.txtLocalBackupLocation.Text = dialog.SelectedPath;
				}
				finally
				{
					dialog.Dispose();
				}
			});
			
			// panel8 holds the recovery label and text box together with BtnCacheFilesLocation,
			// whose handler edits that same box.
			panel8.Controls.Add(lblPreRecoveryFiles);
			panel8.Controls.Add(BtnCacheFilesLocation);
			panel8.Controls.Add(txtRecoveryLocation);
			panel8.Dock = DockStyle.Top;
			panel8.Location = new Point(0, 89);
			panel8.Name = "panel8";
			panel8.Size = new Size(419, 58);
			panel8.TabIndex = 48;
			
			BtnCacheFilesLocation.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			BtnCacheFilesLocation.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Pixel);
			BtnCacheFilesLocation.Location = new Point(388, 26);
			BtnCacheFilesLocation.Name = "BtnCacheFilesLocation";
			BtnCacheFilesLocation.Size = new Size(24, 20);
			BtnCacheFilesLocation.TabIndex = 2;
			BtnCacheFilesLocation.Text = "...";
			BtnCacheFilesLocation.Click += new EventHandler(this.ChangeFolder_Recovery);
			
			panel9.Controls.Add(lblTempFilesLocation);
			panel9.Controls.Add(BtnTempFilesLocation);
			panel9.Controls.Add(txtTempFilesLocation);
			panel9.Dock = DockStyle.Top;
			panel9.Location = new Point(0, 147);
			panel9.Name = "panel9";
			panel9.Size = new Size(419, 58);
			panel9.TabIndex = 49;
			
			BtnTempFilesLocation.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			BtnTempFilesLocation.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Pixel);
			BtnTempFilesLocation.Location = new Point(388, 27);
			BtnTempFilesLocation.Name = "BtnTempFilesLocation";
			BtnTempFilesLocation.Size = new Size(24, 20);
			BtnTempFilesLocation.TabIndex = 3;
			BtnTempFilesLocation.Text = "...";
			// The temp handler appends ApplicationName + "Temp" to the chosen folder, as
			// ChangeFolder_Cache does with "Cache".
			BtnTempFilesLocation.Click += new EventHandler(delegate(object sender, System.EventArgs e) {
				FolderBrowserDialog dialog = new FolderBrowserDialog();

				try
				{
					dialog.SelectedPath = this.txtTempFilesLocation.Text;

					if (DialogResult.OK == dialog.ShowDialog(this))
						this.txtTempFilesLocation.Text = Path.Combine(dialog.SelectedPath, Common.ApplicationSettings.ApplicationName + "Temp");
				}
				finally
				{
					dialog.Dispose();
				}
			});
			
			// panel10 holds the cache label and text box together with BtnRecoveryLocation, whose
			// ChangeFolder_Cache handler edits that same box.
			panel10.Controls.Add(lblCacheFilesLocation);
			panel10.Controls.Add(BtnRecoveryLocation);
			panel10.Controls.Add(txtCacheFilesLocation);
			panel10.Dock = DockStyle.Top;
			panel10.Location = new Point(0, 205);
			panel10.Name = "panel10";
			panel10.Size = new Size(419, 58);
			panel10.TabIndex = 50;
			
			BtnRecoveryLocation.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			BtnRecoveryLocation.Font = new Font("Microsoft Sans Serif", 11F, FontStyle.Regular, GraphicsUnit.Pixel);
			BtnRecoveryLocation.Location = new Point(388, 27);
			BtnRecoveryLocation.Name = "BtnRecoveryLocation";
			BtnRecoveryLocation.Size = new Size(24, 20);
			BtnRecoveryLocation.TabIndex = 36;
			BtnRecoveryLocation.Text = "...";
			BtnRecoveryLocation.Click += new EventHandler(this.ChangeFolder_Cache);
			
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.White;
			// Top-docked controls stack from the last one added downward, so adding panel10 first
			// and lblHeader last puts the header on top, then the rule and the rows at y = 0, 30,
			// 31, 89, 147 and 205, each row 58 below the one before.
			Controls.Add(panel10);
			Controls.Add(panel9);
			Controls.Add(panel8);
			Controls.Add(panel7);
			Controls.Add(panel6);
			Controls.Add(lblHeader);
			Name = "OptionsFolders";
			Size = new Size(419, 302);
			// Resume without an immediate layout, then call PerformLayout on each panel so its
			// children are placed once.
			panel7.ResumeLayout(false);
			panel7.PerformLayout();
			panel8.ResumeLayout(false);
			panel8.PerformLayout();
			panel9.ResumeLayout(false);
			panel9.PerformLayout();
			panel10.ResumeLayout(false);
			panel10.PerformLayout();
			ResumeLayout(false);
        }
    }
}
