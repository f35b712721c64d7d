/*
 * Lets the user choose where recovered files go: the account's stored recovery folder, a folder
 * they type or browse to, or the files' original location. It also offers options to keep the
 * original path, recover all versions and remember the chosen folder. UserAccount must be set
 * first, because it fills the default folder and both TrySave and the browse button read its
 * settings. Radio clicks route through one handler that enables or disables the dependent
 * controls, and the owning step reads the chosen values through the properties once TrySave
 * accepts them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Client.Library.UI.Tools;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
	public class RecoverPathControl : VALSAFENUserControl
	{
		private Account m_pUserAccount;
		private System.Windows.Forms.RadioButton m_pRadioSaveOnOriginal;
		protected SilentTextBox txtLocationNew;
		protected SilentTextBox txtDefaultLocation;
		protected PictureCheckBox chkSave;
		protected PictureRadioButton rdoDefault;
		protected PictureRadioButton rdoUsersLocation;
		protected PictureCheckBox chkIncludePath;
		private System.ComponentModel.Container components;
		private ColorButton m_pButtonOpen;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private PictureCheckBox chkOldParams;

		public RecoverPathControl()
		{
			InitializeComponent();
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			// Overrides the designer's ReadOnly so a folder can be typed as well as browsed.
			// Browsing starts disabled because the default radio starts checked.
			txtLocationNew.ReadOnly = false;
			txtLocationNew.BackColor = SystemColors.Control;
			m_pButtonOpen.Enabled = !rdoDefault.Checked;

			// Recovering all versions is off each time the control is created.
			chkOldParams.Checked = false;
		}

		#region Properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true)]
		public Account UserAccount
		{
			get { return m_pUserAccount; }
			set
			{
				// Rejects null because the default folder text is read from the account's settings
				// immediately below.
				if (value == null)
					throw new ArgumentNullException("value");

				m_pUserAccount = value;
				txtDefaultLocation.Text = ((IFilterSettings)m_pUserAccount.Settings).FolderRecovery;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true)]
		public string RecoveryPath
		{
			// Any choice other than the user location, including the original location, yields the
			// default folder text.
			get { return this.rdoUsersLocation.Checked ? this.txtLocationNew.Text : this.txtDefaultLocation.Text; }
			set
			{
				// A non-empty path selects the user-location radio and clears the other two, so
				// the getter returns it. An empty path only clears the text.
				if (value.Length > 0)
				{
					rdoDefault.Checked = false;
					m_pRadioSaveOnOriginal.Checked = false;
					rdoUsersLocation.Checked = true;
				}

				txtLocationNew.Text = value;
			}
		}

		public bool OriginalPathInclude
		{
			get { return this.chkIncludePath.Checked; }
			set { this.chkIncludePath.Checked = value; }
		}

		public bool RecoverAllVersion
		{
			get { return this.chkOldParams.Checked; }
			set { this.chkOldParams.Checked = value; }
		}

		public bool SaveToOriginalLocation
		{
			get { return this.m_pRadioSaveOnOriginal.Checked; }
			set { this.m_pRadioSaveOnOriginal.Checked = value; }
		}

		#endregion

		#region API

		public bool TrySave()
		{
			// Original location needs no folder, so it passes without checks or saving.
			if (m_pRadioSaveOnOriginal.Checked) return true;

			if (this.rdoUsersLocation.Checked)
			{
				// The folder must already exist; it is not created here.
				if (string.IsNullOrEmpty(txtLocationNew.Text) || !Directory.Exists(txtLocationNew.Text))
				{
					ElriVia.Show(this, Resources.MB_RecoverTo_NoFolderSelected, ElriViaButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}

			// Writes the folder into the account's FolderRecovery and saves the settings, so it
			// becomes the default text the next time UserAccount is set.
			if (this.rdoUsersLocation.Checked && this.chkSave.Checked)
			{
				((IFilterSettings)this.UserAccount.Settings).FolderRecovery = this.txtLocationNew.Text;
				this.UserAccount.Settings.Save();
			}
			return true;
		}

		#endregion

		#region EventHandlers

		/// <summary>
		/// Wired to the Click event of all three radio buttons. The first case and default share
		/// one body, so any sender other than m_pRadioSaveOnOriginal re-enables the panel. It then
		/// enables the default box only for the default choice, and the typed box, browse button
		/// and remember box only for the other choices.
		/// </summary>
		private void m_aPredefinedRB_CheckedChanged(object pSender, EventArgs e)
		{
			switch (pSender)
			{
				case object _ when (pSender == this.rdoDefault || pSender == rdoUsersLocation):
				default:
					this.UpdateControlOnRadioChecked(true);
					this.txtDefaultLocation.Enabled = this.rdoDefault.Checked;
					this.txtLocationNew.Enabled = !this.rdoDefault.Checked;
					this.m_pButtonOpen.Enabled = !this.rdoDefault.Checked;
					this.chkSave.Enabled = !this.rdoDefault.Checked;
					break;
				// Original location disables every non-RadioButton control, clears the typed
				// folder and unchecks every CheckBox in the panel.
				case object _ when pSender == m_pRadioSaveOnOriginal:
					this.UpdateControlOnRadioChecked(false);
					this.txtLocationNew.Text = string.Empty;
					this.tableLayoutPanel1
						.Controls.OfType<CheckBox>()
						.ForEach(t => t.Checked = false);
					break;
			}
		}

		private void m_pButtonOpen_Click(object pSender, EventArgs e)
		{
			using (var dialog = new FolderBrowserDialog())
			{
				dialog.ShowNewFolderButton = true;
				dialog.Description = Resources.SS_RecoverTo_SelectFolder;
				// The dialog opens on the stored recovery folder. On cancel the typed path stays
				// unchanged.
				dialog.SelectedPath = ((IFilterSettings)this.UserAccount.Settings).FolderRecovery;
				if (DialogResult.OK == dialog.ShowDialog(this))
				{
					this.txtLocationNew.Text = dialog.SelectedPath;
				}
			}
		}

		#endregion

		#region Helpers

		private void UpdateControlOnRadioChecked(bool state)
		{
			// Skips RadioButton controls, so they keep their enabled state whatever the flag is.
			tableLayoutPanel1.Controls.OfType<Control>().Where(c => !(c is RadioButton)).ForEach(c => c.Enabled = state);
		}

		#endregion

		#region Designer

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

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecoverPathControl));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.m_pButtonOpen = new DorbeVex.Client.Library.UI.Controls.ColorButton();
			this.txtLocationNew = new DorbeVex.Client.Library.UI.Controls.SilentTextBox();
			this.chkIncludePath = new DorbeVex.Client.Library.UI.Controls.PictureCheckBox();
			this.txtDefaultLocation = new DorbeVex.Client.Library.UI.Controls.SilentTextBox();
			this.rdoDefault = new DorbeVex.Client.Library.UI.Controls.PictureRadioButton();
			this.rdoUsersLocation = new DorbeVex.Client.Library.UI.Controls.PictureRadioButton();
			this.chkOldParams = new DorbeVex.Client.Library.UI.Controls.PictureCheckBox();
			this.chkSave = new DorbeVex.Client.Library.UI.Controls.PictureCheckBox();
			this.m_pRadioSaveOnOriginal = new System.Windows.Forms.RadioButton();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.m_pButtonOpen, 4, 3);
			this.tableLayoutPanel1.Controls.Add(this.txtLocationNew, 2, 3);
			this.tableLayoutPanel1.Controls.Add(this.chkIncludePath, 1, 6);
			this.tableLayoutPanel1.Controls.Add(this.txtDefaultLocation, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.rdoDefault, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.rdoUsersLocation, 1, 3);
			this.tableLayoutPanel1.Controls.Add(this.chkOldParams, 1, 8);
			this.tableLayoutPanel1.Controls.Add(this.chkSave, 2, 4);
			this.tableLayoutPanel1.Controls.Add(this.m_pRadioSaveOnOriginal, 1, 4);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// m_pButtonOpen
			// 
			resources.ApplyResources(this.m_pButtonOpen, "m_pButtonOpen");
			this.m_pButtonOpen.Name = "m_pButtonOpen";
			this.m_pButtonOpen.UseVisualStyleBackColor = true;
			this.m_pButtonOpen.Click += new System.EventHandler(this.m_pButtonOpen_Click);
			// 
			// txtLocationNew
			// 
			resources.ApplyResources(this.txtLocationNew, "m_pNewLocationTb");
			this.txtLocationNew.Name = "m_pNewLocationTb";
			this.txtLocationNew.ReadOnly = true;
			// 
			// chkIncludePath
			// 
			resources.ApplyResources(this.chkIncludePath, "chkIncludePath");
			this.chkIncludePath.BackColor = System.Drawing.Color.Transparent;
			this.chkIncludePath.Checked = true;
			this.chkIncludePath.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIncludePath.Name = "chkIncludePath";
			this.chkIncludePath.UseVisualStyleBackColor = false;
			// 
			// txtDefaultLocation
			// 
			resources.ApplyResources(this.txtDefaultLocation, "m_pDefaultLocationTb");
			this.tableLayoutPanel1.SetColumnSpan(this.txtDefaultLocation, 3);
			this.txtDefaultLocation.Name = "m_pDefaultLocationTb";
			this.txtDefaultLocation.ReadOnly = true;
			// 
			// rdoDefault
			// 
			resources.ApplyResources(this.rdoDefault, "m_aPredefinedRB");
			this.rdoDefault.BackColor = System.Drawing.Color.Transparent;
			this.rdoDefault.Checked = true;
			this.rdoDefault.Name = "m_aPredefinedRB";
			this.rdoDefault.TabStop = true;
			this.rdoDefault.UseVisualStyleBackColor = false;
			this.rdoDefault.Click += new System.EventHandler(this.m_aPredefinedRB_CheckedChanged);
			// 
			// rdoUsersLocation
			// 
			resources.ApplyResources(this.rdoUsersLocation, "m_aNewLocationRB");
			this.rdoUsersLocation.BackColor = System.Drawing.Color.Transparent;
			this.rdoUsersLocation.Name = "m_aNewLocationRB";
			this.rdoUsersLocation.UseVisualStyleBackColor = false;
			this.rdoUsersLocation.Click += new System.EventHandler(this.m_aPredefinedRB_CheckedChanged);
			// 
			// chkOldParams
			// 
			resources.ApplyResources(this.chkOldParams, "chkOldParams");
			this.chkOldParams.BackColor = System.Drawing.Color.Transparent;
			this.chkOldParams.Name = "chkOldParams";
			this.chkOldParams.UseVisualStyleBackColor = false;
			// 
			// chkSave
			// 
			resources.ApplyResources(this.chkSave, "m_pRememberCheck");
			this.chkSave.BackColor = System.Drawing.Color.Transparent;
			this.chkSave.Name = "m_pRememberCheck";
			this.chkSave.UseVisualStyleBackColor = false;
			// 
			// m_pRadioSaveOnOriginal
			// 
			resources.ApplyResources(this.m_pRadioSaveOnOriginal, "m_pRadioSaveOnOriginal");
			this.m_pRadioSaveOnOriginal.BackColor = System.Drawing.Color.Transparent;
			this.m_pRadioSaveOnOriginal.Name = "m_pRadioSaveOnOriginal";
			this.m_pRadioSaveOnOriginal.TabStop = true;
			this.m_pRadioSaveOnOriginal.UseVisualStyleBackColor = false;
			this.m_pRadioSaveOnOriginal.Click += new System.EventHandler(this.m_aPredefinedRB_CheckedChanged);
			// 
			// RecoverPathControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "RecoverPathControl";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

	}
}
