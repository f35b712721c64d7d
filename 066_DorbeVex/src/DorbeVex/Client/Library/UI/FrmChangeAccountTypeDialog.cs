using System;
using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.Properties;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// Offers a new account's owner another security type before anything is backed up. The
    /// caller changes the account (Account.ChangeAccountType) with NewSecurityType and PassPhrase
    /// after OK. Only UltrasafeMax keeps its key under a passphrase, so only that choice asks for
    /// one, as the options page does: it must not be blank and must be typed twice alike.
    /// </summary>
    public class FrmChangeAccountTypeDialog : VALSAFENForm
    {
        private readonly SecurityType currentSecurityType;
        private Label lblCaption;
        private RadioButton rbRegular;
        private RadioButton rbUltrasafe;
        private RadioButton rbUltrasafeMax;
        private Label lblPassphrase;
        private TextBox txtPassphrase;
        private Label lblConfirmPassphrase;
        private TextBox txtConfirmPassphrase;
        private Button btnOK;
        private Button btnCancel;

        public FrmChangeAccountTypeDialog(SecurityType currentSecurityType)
        {
            this.InitializeComponent();
            this.Text = ApplicationSettings.ApplicationCaption;

            // Assigned before a button is checked, so that OK starts disabled.
            this.currentSecurityType = currentSecurityType;
            switch (currentSecurityType)
            {
                case SecurityType.Ultrasafe:
                    this.rbUltrasafe.Checked = true;
                    break;
                case SecurityType.UltrasafeMax:
                    this.rbUltrasafeMax.Checked = true;
                    break;
                default:
                    this.rbRegular.Checked = true;
                    break;
            }
            this.SetPassphraseEnabled(this.rbUltrasafeMax.Checked);
        }

        public SecurityType NewSecurityType
        {
            get
            {
                if (this.rbUltrasafeMax.Checked)
                    return SecurityType.UltrasafeMax;
                if (this.rbUltrasafe.Checked)
                    return SecurityType.Ultrasafe;
                return SecurityType.Regular;
            }
        }

        public string PassPhrase
        {
            get { return this.txtPassphrase.Text; }
        }

        private void SecurityType_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radioButton = sender as RadioButton;
            if (radioButton == null || !radioButton.Checked)
                return;

            this.SetPassphraseEnabled(radioButton == this.rbUltrasafeMax);
            this.btnOK.Enabled = this.NewSecurityType != this.currentSecurityType;
        }

        /// <summary>
        /// Leaving UltrasafeMax clears the passphrase, so none carries over to another type.
        /// </summary>
        private void SetPassphraseEnabled(bool enabled)
        {
            this.lblPassphrase.Enabled = enabled;
            this.txtPassphrase.Enabled = enabled;
            this.lblConfirmPassphrase.Enabled = enabled;
            this.txtConfirmPassphrase.Enabled = enabled;
            if (!enabled)
            {
                this.txtPassphrase.Text = string.Empty;
                this.txtConfirmPassphrase.Text = string.Empty;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (this.NewSecurityType == SecurityType.UltrasafeMax)
            {
                if (string.IsNullOrWhiteSpace(this.txtPassphrase.Text))
                {
                    ElriVia.Show(this, Resources.OptionsChangeAccountType_btnApplyChanges_Click_Please_enter_passphrase_Msg, ElriViaButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                if (this.txtConfirmPassphrase.Text != this.txtPassphrase.Text)
                {
                    ElriVia.Show(this, Resources.OptionsChangeAccountType_btnApplyChanges_Click_Confirm_passphrase_mismatch_Msg, ElriViaButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lblCaption = new Label();
            this.rbRegular = new RadioButton();
            this.rbUltrasafe = new RadioButton();
            this.rbUltrasafeMax = new RadioButton();
            this.lblPassphrase = new Label();
            this.txtPassphrase = new TextBox();
            this.lblConfirmPassphrase = new Label();
            this.txtConfirmPassphrase = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblCaption
            // 
            this.lblCaption.Location = new Point(12, 12);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new Size(356, 32);
            this.lblCaption.Text = "Nothing has been backed up yet. You can still choose how your data is encrypted.";
            // 
            // rbRegular
            // 
            this.rbRegular.Location = new Point(12, 50);
            this.rbRegular.Name = "rbRegular";
            this.rbRegular.Size = new Size(356, 20);
            this.rbRegular.Text = "Standard";
            this.rbRegular.CheckedChanged += new EventHandler(this.SecurityType_CheckedChanged);
            // 
            // rbUltrasafe
            // 
            this.rbUltrasafe.Location = new Point(12, 74);
            this.rbUltrasafe.Name = "rbUltrasafe";
            this.rbUltrasafe.Size = new Size(356, 20);
            this.rbUltrasafe.Text = "UltraSafe";
            this.rbUltrasafe.CheckedChanged += new EventHandler(this.SecurityType_CheckedChanged);
            // 
            // rbUltrasafeMax
            // 
            this.rbUltrasafeMax.Location = new Point(12, 98);
            this.rbUltrasafeMax.Name = "rbUltrasafeMax";
            this.rbUltrasafeMax.Size = new Size(356, 20);
            this.rbUltrasafeMax.Text = "UltraSafe Max: your own passphrase is the key";
            this.rbUltrasafeMax.CheckedChanged += new EventHandler(this.SecurityType_CheckedChanged);
            // 
            // lblPassphrase
            // 
            this.lblPassphrase.Location = new Point(30, 124);
            this.lblPassphrase.Name = "lblPassphrase";
            this.lblPassphrase.Size = new Size(338, 16);
            this.lblPassphrase.Text = "Passphrase:";
            // 
            // txtPassphrase
            // 
            this.txtPassphrase.Location = new Point(30, 142);
            this.txtPassphrase.Name = "txtPassphrase";
            this.txtPassphrase.Size = new Size(338, 20);
            this.txtPassphrase.UseSystemPasswordChar = true;
            // 
            // lblConfirmPassphrase
            // 
            this.lblConfirmPassphrase.Location = new Point(30, 168);
            this.lblConfirmPassphrase.Name = "lblConfirmPassphrase";
            this.lblConfirmPassphrase.Size = new Size(338, 16);
            this.lblConfirmPassphrase.Text = "Confirm passphrase:";
            // 
            // txtConfirmPassphrase
            // 
            this.txtConfirmPassphrase.Location = new Point(30, 186);
            this.txtConfirmPassphrase.Name = "txtConfirmPassphrase";
            this.txtConfirmPassphrase.Size = new Size(338, 20);
            this.txtConfirmPassphrase.UseSystemPasswordChar = true;
            // 
            // btnOK
            // 
            this.btnOK.Enabled = false;
            this.btnOK.Location = new Point(212, 220);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(293, 220);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // FrmChangeAccountTypeDialog
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(380, 255);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.rbRegular);
            this.Controls.Add(this.rbUltrasafe);
            this.Controls.Add(this.rbUltrasafeMax);
            this.Controls.Add(this.lblPassphrase);
            this.Controls.Add(this.txtPassphrase);
            this.Controls.Add(this.lblConfirmPassphrase);
            this.Controls.Add(this.txtConfirmPassphrase);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmChangeAccountTypeDialog";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
