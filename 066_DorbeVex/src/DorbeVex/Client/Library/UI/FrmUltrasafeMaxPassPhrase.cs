using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// Asks an UltrasafeMax account for its passphrase. The dialog only hands the text back; the
    /// caller protects it, verifies it against the account and asks again when it fails.
    /// </summary>
    public class FrmUltrasafeMaxPassPhrase : VALSAFENForm
    {
        private Label lblPassPhrase;
        private TextBox txtPassPhrase;
        private Button btnOK;
        private Button btnCancel;

        public FrmUltrasafeMaxPassPhrase()
        {
            this.InitializeComponent();
            this.Text = ApplicationSettings.ApplicationCaption;
        }

        public string PassPhrase
        {
            get { return this.txtPassPhrase.Text; }
        }

        private void InitializeComponent()
        {
            this.lblPassPhrase = new Label();
            this.txtPassPhrase = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblPassPhrase
            // 
            this.lblPassPhrase.Location = new Point(12, 12);
            this.lblPassPhrase.Name = "lblPassPhrase";
            this.lblPassPhrase.Size = new Size(336, 32);
            this.lblPassPhrase.Text = "Your account is protected by a passphrase. Please enter it to access your backed up data.";
            // 
            // txtPassPhrase
            // 
            this.txtPassPhrase.Location = new Point(12, 50);
            this.txtPassPhrase.Name = "txtPassPhrase";
            this.txtPassPhrase.Size = new Size(336, 20);
            this.txtPassPhrase.UseSystemPasswordChar = true;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(192, 84);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(273, 84);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            // 
            // FrmUltrasafeMaxPassPhrase
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(360, 119);
            this.Controls.Add(this.lblPassPhrase);
            this.Controls.Add(this.txtPassPhrase);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmUltrasafeMaxPassPhrase";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
