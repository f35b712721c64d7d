using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Client.Core.Settings;
using DorbeVex.Client.Library.UI.Controls;

namespace DorbeVex.Client.Library.UI
{
    /// <summary>
    /// Asks what to do with a file that a restore finds already in place. The answer is the
    /// dialog result, as OverrideFileUtilities reads it: OK replaces this file, Yes replaces it and
    /// every later one, No skips this file, Ignore skips it and every later one.
    /// </summary>
    public class FrmReplace : VALSAFENForm
    {
        private Label lblQuestion;
        private Button btnReplace;
        private Button btnReplaceAll;
        private Button btnSkip;
        private Button btnSkipAll;

        public FrmReplace(string fileName)
        {
            this.InitializeComponent();
            this.Text = ApplicationSettings.ApplicationCaption;
            this.lblQuestion.Text = string.Format("The file {0} already exists. Do you want to replace it?", fileName);
        }

        private void InitializeComponent()
        {
            this.lblQuestion = new Label();
            this.btnReplace = new Button();
            this.btnReplaceAll = new Button();
            this.btnSkip = new Button();
            this.btnSkipAll = new Button();
            this.SuspendLayout();
            // 
            // lblQuestion
            // 
            this.lblQuestion.Location = new Point(12, 12);
            this.lblQuestion.Name = "lblQuestion";
            this.lblQuestion.Size = new Size(400, 48);
            // 
            // btnReplace
            // 
            this.btnReplace.DialogResult = DialogResult.OK;
            this.btnReplace.Location = new Point(12, 70);
            this.btnReplace.Name = "btnReplace";
            this.btnReplace.Size = new Size(94, 23);
            this.btnReplace.Text = "Replace";
            // 
            // btnReplaceAll
            // 
            this.btnReplaceAll.DialogResult = DialogResult.Yes;
            this.btnReplaceAll.Location = new Point(114, 70);
            this.btnReplaceAll.Name = "btnReplaceAll";
            this.btnReplaceAll.Size = new Size(94, 23);
            this.btnReplaceAll.Text = "Replace all";
            // 
            // btnSkip
            // 
            this.btnSkip.DialogResult = DialogResult.No;
            this.btnSkip.Location = new Point(216, 70);
            this.btnSkip.Name = "btnSkip";
            this.btnSkip.Size = new Size(94, 23);
            this.btnSkip.Text = "Skip";
            // 
            // btnSkipAll
            // 
            this.btnSkipAll.DialogResult = DialogResult.Ignore;
            this.btnSkipAll.Location = new Point(318, 70);
            this.btnSkipAll.Name = "btnSkipAll";
            this.btnSkipAll.Size = new Size(94, 23);
            this.btnSkipAll.Text = "Skip all";
            // 
            // FrmReplace
            // 
            this.AcceptButton = this.btnReplace;
            this.ClientSize = new Size(424, 105);
            this.ControlBox = false;
            this.Controls.Add(this.lblQuestion);
            this.Controls.Add(this.btnReplace);
            this.Controls.Add(this.btnReplaceAll);
            this.Controls.Add(this.btnSkip);
            this.Controls.Add(this.btnSkipAll);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "FrmReplace";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
