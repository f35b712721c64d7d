/*
 * Lets the user pick a recovery folder: either the account's stored default, shown read-only, or a
 * custom path typed or browsed into a second box. RecoveryPath returns whichever box matches the
 * selected radio button. TrySave checks that a chosen custom folder exists and, when asked, stores
 * it as the account's new default. Setting UserAccount fills the default box.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using DorbeVex.Common;
using DorbeVex.Client.Library.Core.User;
using DorbeVex.Client.Library.UI;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
	public class RecoverPathControl : UserControl
	{
		private Account account;

		protected UI.Controls.SilentTextBox txtLocationNew;
		protected UI.Controls.SilentTextBox txtDefaultLocation;

		protected UI.Controls.PictureCheckBox chkIncludePath;
		protected UI.Controls.PictureCheckBox chkSave;

		protected UI.Controls.PictureRadioButton rdoUsersLocation;

		protected UI.Controls.PictureRadioButton rdoDefault;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private UI.Controls.ColorButton btnBrowse;

		public RecoverPathControl()
		{
			InitializeComponent();

			SetStyle( ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer , true );

			// Overrides the designer's read-only setting so the custom path can be typed. The box
			// stays disabled until the custom radio button is chosen.
			txtLocationNew.ReadOnly = false;
			txtLocationNew.BackColor = System.Drawing.SystemColors.Control;

			// rdoDefault starts checked, so Browse starts disabled.
			this.btnBrowse.Enabled = !rdoDefault.Checked;
		}

		public Boolean TrySave()
		{
			// With the default location chosen, no check is made and the result is true.
			if( rdoUsersLocation.Checked )
			{
				if( String.IsNullOrEmpty( this.txtLocationNew.Text ) || !Directory.Exists( this.txtLocationNew.Text ) )
				{
					ElriVia.Show( this , Resources.MB_RecoverTo_NoFolderSelected , MessageBoxButtons.OK , MessageBoxIcon.Warning );
					return false;
				}
			}

			// Persisting needs UserAccount to have been set, since the path is written into its
			// settings.
			if( (this.rdoUsersLocation.Checked) && (this.chkSave.Checked) )
			{
				account.Settings.FolderRecovery = txtLocationNew.Text;
				account.Settings.Save();
			}

			return true;
		}

		/// <summary>
		/// Wired only to rdoDefault.CheckedChanged. It enables the custom path controls exactly
		/// when rdoDefault is unchecked.
		/// </summary>
		private void rdoLocations_CheckedChanged( object sender , EventArgs e )
		{
			this.txtDefaultLocation.Enabled = rdoDefault.Checked;
			this.txtLocationNew.Enabled = (!rdoDefault.Checked);
			this.btnBrowse.Enabled = !rdoDefault.Checked;
			this.chkSave.Enabled = !rdoDefault.Checked;
		}

		#region Public Properties

		public Account UserAccount
		{
			get
			{
				return account;
			}
			set
			{
				if( value == null )
				{
					throw new ArgumentNullException( "account" );
				}

				account = value;
				txtDefaultLocation.Text = account.Settings.FolderRecovery;
			}
		}

		public String RecoveryPath
		{
			get
			{
				if (!rdoDefault.Checked)
					return txtLocationNew.Text;
				return txtDefaultLocation.Text;
			}
			// A non-empty value selects the custom radio button. An empty one only clears the
			// custom box and leaves the selection as it is.
			set
			{
				if (value.Length > 0)
				{
					rdoDefault.Checked = false;
					rdoUsersLocation.Checked = true;
				}
				txtLocationNew.Text = value;
			}
		}

		public Boolean OriginalPathInclude
		{
			get
			{
				if (chkIncludePath.Checked)
					return true;
				return false;
			}
			set
			{
				chkIncludePath.Checked = value;
			}
		}
		#endregion

		#region ComponentInitialization

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.chkIncludePath = new global::DorbeVex.Client.Library.UI.Controls.PictureCheckBox();
			this.chkSave = new global::DorbeVex.Client.Library.UI.Controls.PictureCheckBox();
			this.rdoUsersLocation = new global::DorbeVex.Client.Library.UI.Controls.PictureRadioButton();
			this.rdoDefault = new global::DorbeVex.Client.Library.UI.Controls.PictureRadioButton();
			this.txtLocationNew = new global::DorbeVex.Client.Library.UI.Controls.SilentTextBox();
			this.txtDefaultLocation = new global::DorbeVex.Client.Library.UI.Controls.SilentTextBox();
			this.btnBrowse = new global::DorbeVex.Client.Library.UI.Controls.ColorButton();
			this.SuspendLayout();
			// 
			// chkIncludePath
			// 
			this.chkIncludePath.AutoSize = true;
			this.chkIncludePath.BackColor = global::System.Drawing.Color.Transparent;
			this.chkIncludePath.Checked = true;
			this.chkIncludePath.CheckState = global::System.Windows.Forms.CheckState.Checked;
			this.chkIncludePath.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
			this.chkIncludePath.Location = new global::System.Drawing.Point(8, 108);
			this.chkIncludePath.Name = "chkIncludePath";
			this.chkIncludePath.Size = new global::System.Drawing.Size(121, 17);
			this.chkIncludePath.TabIndex = 6;
			this.chkIncludePath.Text = "Restore to original path";
			this.chkIncludePath.ToolTip = null;
			this.chkIncludePath.UseVisualStyleBackColor = false;
			// 
			// chkSave
			// 
			this.chkSave.AutoSize = true;
			this.chkSave.BackColor = global::System.Drawing.Color.Transparent;
			this.chkSave.Enabled = false;
			this.chkSave.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
			this.chkSave.Location = new global::System.Drawing.Point(27, 74);
			this.chkSave.Name = "chkSave";
			this.chkSave.Size = new global::System.Drawing.Size(165, 17);
			this.chkSave.TabIndex = 5;
			this.chkSave.Text = "Save as Default Recovery Path";
			this.chkSave.ToolTip = null;
			this.chkSave.UseVisualStyleBackColor = false;
			// 
			// rdoUsersLocation
			// 
			this.rdoUsersLocation.AutoSize = true;
			this.rdoUsersLocation.BackColor = global::System.Drawing.Color.Transparent;
			this.rdoUsersLocation.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
			this.rdoUsersLocation.Location = new global::System.Drawing.Point(8, 51);
			this.rdoUsersLocation.Name = "rdoUsersLocation";
			this.rdoUsersLocation.Size = new global::System.Drawing.Size(87, 17);
			this.rdoUsersLocation.TabIndex = 2;
			this.rdoUsersLocation.Text = "Use this path";
			this.rdoUsersLocation.UseVisualStyleBackColor = false;
			// 
			// rdoDefault
			// 
			this.rdoDefault.AutoSize = true;
			this.rdoDefault.BackColor = global::System.Drawing.Color.Transparent;
			this.rdoDefault.Checked = true;
			this.rdoDefault.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
			this.rdoDefault.Location = new global::System.Drawing.Point(8, 11);
			this.rdoDefault.Name = "rdoDefault";
			this.rdoDefault.Size = new global::System.Drawing.Size(99, 17);
			this.rdoDefault.TabIndex = 0;
			this.rdoDefault.TabStop = true;
			this.rdoDefault.Text = "Default Location";
			this.rdoDefault.UseVisualStyleBackColor = false;
			this.rdoDefault.CheckedChanged += new global::System.EventHandler(this.rdoLocations_CheckedChanged);
			// 
			// txtLocationNew
			// 
			this.txtLocationNew.Anchor = ((global::System.Windows.Forms.AnchorStyles)(((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
			this.txtLocationNew.Enabled = false;
			this.txtLocationNew.Location = new global::System.Drawing.Point(112, 48);
			this.txtLocationNew.Name = "txtLocationNew";
			this.txtLocationNew.ReadOnly = true;
			this.txtLocationNew.Size = new global::System.Drawing.Size(365, 20);
			this.txtLocationNew.TabIndex = 4;
			// 
			// txtDefaultLocation
			// 
			this.txtDefaultLocation.Anchor = ((global::System.Windows.Forms.AnchorStyles)(((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
			this.txtDefaultLocation.Location = new global::System.Drawing.Point(112, 11);
			this.txtDefaultLocation.Name = "txtDefaultLocation";
			this.txtDefaultLocation.ReadOnly = true;
			this.txtDefaultLocation.Size = new global::System.Drawing.Size(365, 20);
			this.txtDefaultLocation.TabIndex = 1;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Right)));
			this.btnBrowse.Font = new global::System.Drawing.Font("Arial", 11F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Pixel);
			this.btnBrowse.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
			this.btnBrowse.Location = new global::System.Drawing.Point(483, 47);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new global::System.Drawing.Size(20, 20);
			this.btnBrowse.TabIndex = 3;
			this.btnBrowse.Text = "...";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new global::System.EventHandler(this.btnBrowseButton_Click);
			// 
			// RecoverPathControl
			// 
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.chkIncludePath);
			this.Controls.Add(this.chkSave);
			this.Controls.Add(this.rdoUsersLocation);
			this.Controls.Add(this.rdoDefault);
			this.Controls.Add(this.txtLocationNew);
			this.Controls.Add(this.txtDefaultLocation);
			this.Name = "RecoverPathControl";
			this.Size = new global::System.Drawing.Size(517, 146);
			this.ResumeLayout(false);
			this.PerformLayout();
			
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( Boolean disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#endregion

		private void btnBrowseButton_Click(Object sender, EventArgs e)
		{
			FolderBrowserDialog browserDialog = new FolderBrowserDialog();
			try
			{
				browserDialog.ShowNewFolderButton = true;
				browserDialog.Description = Resources.SS_RecoverTo_SelectFolder;
		
				// Cancelling keeps the previous custom path, and the dialog is disposed in finally
				// either way.
				if (DialogResult.OK == browserDialog.ShowDialog(this))
				{
					txtLocationNew.Text = browserDialog.SelectedPath;
				}
			}
			finally
			{
				browserDialog.Dispose();
			}
		}
	}
}
