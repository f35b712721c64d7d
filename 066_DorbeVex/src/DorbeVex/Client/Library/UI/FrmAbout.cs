using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// The About box that each edition's build hands out (Build.FrmAbout) and the home page opens:
    /// the application name and the version that runs.
    /// </summary>
    public class FrmAbout : VALSAFENForm
    {
        private Label lblApplicationName;
        private Label lblVersion;
        private Button btnOK;

        public FrmAbout()
        {
            this.InitializeComponent();

            this.Text = ApplicationSettings.ApplicationCaption;
            this.lblApplicationName.Text = ApplicationSettings.ApplicationName;
            this.lblVersion.Text = "Version " + ApplicationSettings.VersionString;
        }

        private void InitializeComponent()
        {
            this.lblApplicationName = new Label();
            this.lblVersion = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // lblApplicationName
            // 
            this.lblApplicationName.Font = new Font("Tahoma", 12F, FontStyle.Bold);
            this.lblApplicationName.Location = new Point(12, 12);
            this.lblApplicationName.Name = "lblApplicationName";
            this.lblApplicationName.Size = new Size(300, 24);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new Point(12, 44);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new Size(300, 18);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(237, 76);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            // 
            // FrmAbout
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(324, 111);
            this.Controls.Add(this.lblApplicationName);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmAbout";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
