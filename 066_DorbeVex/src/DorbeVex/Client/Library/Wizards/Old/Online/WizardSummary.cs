using System.Windows.Forms;
using CalnoNo.TreeView;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.UI.OldWizards.Online
{
	/// <summary>
	/// Summary page an old wizard ends on (LocalWizardSummary for the local backup wizard): the
	/// details text, the protected folders and files, "run now", and three choices of what comes
	/// next (radio 0 closes, radio 1 is the page's own SecondRadioText, radio 2 goes home).
	/// </summary>
	public class WizardSummary : BaseWizardStep
	{
		protected PictureBox pctBackground;
		protected Label lblDetails;
		protected ListView lvwProtectList;
		protected Panel pnlControls;
		protected RadioButton rdoCloseValsafen;
		protected RadioButton rdoClassic;
		protected RadioButton rdoWizard;
		protected CheckBox chkRunNow;
		private string detailsFormat = string.Empty;

		public WizardSummary()
		{
			InitializeComponent();
			rdoClassic.Text = SecondRadioText;
		}

		/// <summary>
		/// Label of radio 1.
		/// </summary>
		protected virtual string SecondRadioText
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Index of the checked radio (0 close, 1 second choice, 2 home); -1 when none is checked.
		/// </summary>
		protected int SelectedRadio
		{
			get
			{
				if (rdoCloseValsafen.Checked) return 0;
				if (rdoClassic.Checked) return 1;
				if (rdoWizard.Checked) return 2;
				return -1;
			}
			set
			{
				rdoCloseValsafen.Checked = value == 0;
				rdoClassic.Checked = value == 1;
				rdoWizard.Checked = value == 2;
			}
		}

		protected void SetDetailsFormat(string format)
		{
			detailsFormat = format;
		}

		protected void UpdateDetails()
		{
			lblDetails.Text = detailsFormat;
		}

		/// <summary>
		/// Lists the manager's protected folders, then its files.
		/// </summary>
		protected void FillFinishStep(ProtectManager manager)
		{
			lvwProtectList.BeginUpdate();
			lvwProtectList.Items.Clear();
			foreach (string dir in manager.IncludedDirs)
				lvwProtectList.Items.Add(new ListViewItem(new[] { dir, Resources.WizardSummary_Folder }));
			foreach (string file in manager.IncludedFiles)
				lvwProtectList.Items.Add(new ListViewItem(new[] { file, string.Empty }));
			lvwProtectList.EndUpdate();
		}

		private void InitializeComponent()
		{
			this.pctBackground = new PictureBox();
			this.lblDetails = new Label();
			this.lvwProtectList = new ListView();
			this.pnlControls = new Panel();
			this.rdoCloseValsafen = new RadioButton();
			this.rdoClassic = new RadioButton();
			this.rdoWizard = new RadioButton();
			this.chkRunNow = new CheckBox();
			this.pctBackground.SuspendLayout();
			this.pnlControls.SuspendLayout();
			this.SuspendLayout();
			this.lblDetails.Location = new System.Drawing.Point(10, 10);
			this.lblDetails.Size = new System.Drawing.Size(520, 60);
			this.lvwProtectList.View = View.Details;
			this.lvwProtectList.Columns.Add(string.Empty, 400);
			this.lvwProtectList.Columns.Add(string.Empty, 100);
			this.lvwProtectList.Location = new System.Drawing.Point(10, 90);
			this.lvwProtectList.Size = new System.Drawing.Size(520, 150);
			this.rdoCloseValsafen.Location = new System.Drawing.Point(0, 0);
			this.rdoClassic.Location = new System.Drawing.Point(0, 22);
			this.rdoWizard.Location = new System.Drawing.Point(0, 44);
			this.rdoWizard.Checked = true;
			this.pnlControls.Controls.Add(this.rdoCloseValsafen);
			this.pnlControls.Controls.Add(this.rdoClassic);
			this.pnlControls.Controls.Add(this.rdoWizard);
			this.pnlControls.Location = new System.Drawing.Point(10, 250);
			this.pnlControls.Size = new System.Drawing.Size(520, 66);
			this.chkRunNow.Location = new System.Drawing.Point(10, 320);
			this.pctBackground.Controls.Add(this.lblDetails);
			this.pctBackground.Controls.Add(this.lvwProtectList);
			this.pctBackground.Controls.Add(this.pnlControls);
			this.pctBackground.Controls.Add(this.chkRunNow);
			this.pctBackground.Dock = DockStyle.Fill;
			this.Controls.Add(this.pctBackground);
			this.pctBackground.ResumeLayout(false);
			this.pnlControls.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
