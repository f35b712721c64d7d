/*
 * A user control for choosing where recovered files go: either the default path stored on the
 * account, or a new folder typed in or picked with a browse dialog. UserAccount must be set before
 * TrySave, because TrySave writes a checked save-as-default path back to that account.
 * RecoveryPath returns the text of whichever location the radio buttons select. The default
 * radio's CheckedChanged switches which inputs are enabled.
 */
namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using DorbeVex.Client.Library.Core;
    using DorbeVex.Client.Library.UI;
    using DorbeVex.Client.Library.UI.Controls;
    using Account = CalnoNo.Account;

    public class RecoverPath : UserControl
    {
        protected SilentTextBox txtLocationNew;
        protected SilentTextBox txtDefaultLocation;
        protected PictureCheckBox chkIncludePath;
        protected PictureCheckBox chkSave;
        protected PictureRadioButton rdoUsersLocation;
        protected PictureRadioButton rdoDefault;
        private ColorButton btnBrowse;
        /// <summary>
        /// Null until UserAccount is set; TrySave writes into it.
        /// </summary>
        private Account account;
        private Container components = null;

        public RecoverPath()
        {
            this.InitializeComponent();
            // Turns on user-drawn, double-buffered painting with support for a transparent
            // background.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // Overrides the designer's read-only setting so a path can be typed as well as
            // browsed. The box stays disabled until the new-location radio is chosen.
            this.txtLocationNew.ReadOnly = false;
            this.txtLocationNew.BackColor = SystemColors.Control;


        }

        public bool TrySave()
        {
            if (rdoUsersLocation.Checked)
            {
                // A new location must name an existing folder. An empty or missing folder shows a
                // message and returns false, leaving the account unchanged.
                if (string.IsNullOrEmpty(txtLocationNew.Text) || !System.IO.Directory.Exists(txtLocationNew.Text))
                {
                    ElriVia.Show( this, 
                        DorbeVex.Common.Resources.MB_RecoverTo_NoFolderSelected, 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Exclamation);
                    return false;
                }
            }
            // The account is updated only for a new location that passed the check above; choosing
            // the default never changes the account.
            if (rdoUsersLocation.Checked && chkSave.Checked)
                account.RecoveryPath = txtLocationNew.Text;
            return true;
        }


        #region Event Handlers
        /// <summary>
        /// Only rdoDefault is wired to this handler, but choosing the other radio unchecks
        /// rdoDefault, so the handler runs for both choices.
        /// </summary>
        private void rbDefault_CheckedChanged(object sender, EventArgs e)
        {
            this.txtDefaultLocation.Enabled = rdoDefault.Checked;
            this.txtLocationNew.Enabled = !rdoDefault.Checked;
            this.btnBrowse.Enabled = !rdoDefault.Checked;
            this.chkSave.Enabled = !rdoDefault.Checked;
        }

        private void btnBrows_Click(object sender, EventArgs e)
        {

            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.ShowNewFolderButton = true;
                dlg.Description = DorbeVex.Common.Resources.SS_RecoverTo_SelectFolder;
                // Cancelling the dialog leaves the current text unchanged.
                if (DialogResult.OK == dlg.ShowDialog(this))
                {
                    this.txtLocationNew.Text = dlg.SelectedPath;
                }
            }
        }
        #endregion

        #region Properties
        public Account UserAccount
        {
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                account = value;
                // Shows the account's stored path. TrySave overwrites that stored path when
                // chkSave is checked.
                this.txtDefaultLocation.Text = account.RecoveryPath;
            }
        }
        public string RecoveryPath
        {
            get
            {
                return this.rdoDefault.Checked ? this.txtDefaultLocation.Text : this.txtLocationNew.Text;
            }
            set
            {
                // A non-empty value switches to the new location, and rdoDefault's CheckedChanged
                // then enables those inputs. An empty value only clears the text and keeps the
                // current choice.
                if (value.Length > 0)
                { 
                    rdoDefault.Checked  = false;
                    rdoUsersLocation.Checked = true;
                }
                this.txtLocationNew.Text = value;
            }
        }
        public bool OriginalPathInclude
        {
            set
            {
                this.chkIncludePath.Checked = value;
            }
            get
            {
                return this.chkIncludePath.Checked;
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkIncludePath = new PictureCheckBox();
            this.chkSave = new PictureCheckBox();
            this.rdoUsersLocation = new PictureRadioButton();
            this.rdoDefault = new PictureRadioButton();
            this.txtLocationNew = new SilentTextBox();
            this.txtDefaultLocation = new SilentTextBox();
            this.btnBrowse = new ColorButton();
            this.SuspendLayout();
            // 
            // chkIncludePath
            // 
            this.chkIncludePath.BackColor = Color.Transparent;
            this.chkIncludePath.Checked = true;
            this.chkIncludePath.CheckState = CheckState.Checked;
            this.chkIncludePath.ImeMode = ImeMode.NoControl;
            this.chkIncludePath.Location = new Point(8, 108);
            this.chkIncludePath.Name = "chkIncludePath";
            this.chkIncludePath.Size = new Size(170, 28);
            this.chkIncludePath.TabIndex = 6;
            this.chkIncludePath.Text = "Include original path";
            this.chkIncludePath.ToolTip = null;
            this.chkIncludePath.UseVisualStyleBackColor = false;
            // 
            // chkSave
            // 
            this.chkSave.BackColor = Color.Transparent;
            this.chkSave.Enabled = false;
            this.chkSave.ImeMode = ImeMode.NoControl;
            this.chkSave.Location = new Point(25, 78);
            this.chkSave.Name = "chkSave";
            this.chkSave.Size = new Size(170, 16);
            this.chkSave.TabIndex = 5;
            this.chkSave.Text = "Save new location as Default";
            this.chkSave.ToolTip = null;
            this.chkSave.UseVisualStyleBackColor = false;
            // 
            // rdoUsersLocation
            // 
            this.rdoUsersLocation.BackColor = Color.Transparent;
            this.rdoUsersLocation.ImeMode = ImeMode.NoControl;
            this.rdoUsersLocation.Location = new Point(8, 50);
            this.rdoUsersLocation.Name = "rdoUsersLocation";
            this.rdoUsersLocation.Size = new Size(96, 24);
            this.rdoUsersLocation.TabIndex = 2;
            this.rdoUsersLocation.Text = "New location";
            this.rdoUsersLocation.UseVisualStyleBackColor = false;
            // 
            // rdoDefault
            // 
            this.rdoDefault.BackColor = Color.Transparent;
            this.rdoDefault.Checked = true;
            this.rdoDefault.ImeMode = ImeMode.NoControl;
            this.rdoDefault.Location = new Point(8, 8);
            this.rdoDefault.Name = "rdoDefault";
            this.rdoDefault.Size = new Size(104, 24);
            this.rdoDefault.TabIndex = 0;
            this.rdoDefault.TabStop = true;
            this.rdoDefault.Text = "Default location";
            this.rdoDefault.UseVisualStyleBackColor = false;
            this.rdoDefault.CheckedChanged += new EventHandler(this.rbDefault_CheckedChanged);
            // 
            // txtLocationNew
            // 
            this.txtLocationNew.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right));
            this.txtLocationNew.Enabled = false;
            this.txtLocationNew.Location = new Point(112, 50);
            this.txtLocationNew.Name = "txtLocationNew";
            this.txtLocationNew.ReadOnly = true;
            this.txtLocationNew.Size = new Size(228, 20);
            this.txtLocationNew.TabIndex = 4;
            // 
            // txtDefaultLocation
            // 
            this.txtDefaultLocation.Anchor = (((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right));
            this.txtDefaultLocation.Location = new Point(112, 8);
            this.txtDefaultLocation.Name = "txtDefaultLocation";
            this.txtDefaultLocation.ReadOnly = true;
            this.txtDefaultLocation.Size = new Size(228, 20);
            this.txtDefaultLocation.TabIndex = 1;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.btnBrowse.Font = new Font("Tahoma", 11F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.btnBrowse.ImeMode = ImeMode.NoControl;
            this.btnBrowse.Location = new Point(346, 50);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(20, 20);
            this.btnBrowse.TabIndex = 3;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new EventHandler(this.btnBrows_Click);
            // 
            // RecoverPath
            // 
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.chkIncludePath);
            this.Controls.Add(this.chkSave);
            this.Controls.Add(this.rdoUsersLocation);
            this.Controls.Add(this.rdoDefault);
            this.Controls.Add(this.txtLocationNew);
            this.Controls.Add(this.txtDefaultLocation);
            this.Name = "RecoverPath";
            this.Size = new Size(380, 142);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
