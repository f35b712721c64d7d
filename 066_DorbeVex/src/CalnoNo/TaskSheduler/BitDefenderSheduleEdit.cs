/*
 * A schedule editor control that adds a frequency combo box and a timing label to the hourly,
 * daily, weekly and monthly panels it inherits from BaseSheduleEdit. InitializeComponent loads
 * every layout and text property from localized resources. Choosing a frequency calls
 * FrequencyChecked and then moves the timing label and the matching panels. ScheduleFrequency
 * casts the combo's selected index straight to the Frequency enum, so the item order must follow
 * the enum's numeric values.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using VALSAFENControls = DorbeVex.Client.Library.UI.Controls;

namespace CalnoNo.TaskSheduler
{
	public class BitDefenderSheduleEdit : CalnoNo.TaskSheduler.BaseSheduleEdit
	{
		private System.Windows.Forms.Label lblFrequency;
		private System.Windows.Forms.Label lblTiming;
		private VALSAFENControls.SilentComboBox cmbFrequency;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public BitDefenderSheduleEdit()
		{
			InitializeComponent();

			// This must run after InitializeComponent, which creates the combo and wires its
			// handler. Changing the index from -1 to 0 raises SelectedIndexChanged, so the first
			// layout is applied.
			this.cmbFrequency.SelectedIndex = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BitDefenderSheduleEdit));
			this.lblFrequency = new System.Windows.Forms.Label();
			this.lblTiming = new System.Windows.Forms.Label();
			this.cmbFrequency = new VALSAFENControls.SilentComboBox();
			this.pnlMonthly.SuspendLayout();
			this.pnlDaily.SuspendLayout();
			this.pnlWeekly.SuspendLayout();
			this.pnlHourly.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlMonthly
			// 
			this.pnlMonthly.AccessibleDescription = resources.GetString("pnlMonthly.AccessibleDescription");
			this.pnlMonthly.AccessibleName = resources.GetString("pnlMonthly.AccessibleName");
			this.pnlMonthly.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlMonthly.Anchor")));
			this.pnlMonthly.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlMonthly.Dock")));
			this.pnlMonthly.Enabled = ((bool)(resources.GetObject("pnlMonthly.Enabled")));
			this.pnlMonthly.Font = ((System.Drawing.Font)(resources.GetObject("pnlMonthly.Font")));
			this.pnlMonthly.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlMonthly.ImeMode")));
			this.pnlMonthly.Location = ((System.Drawing.Point)(resources.GetObject("pnlMonthly.Location")));
			this.pnlMonthly.Name = "pnlMonthly";
			this.pnlMonthly.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlMonthly.RightToLeft")));
			this.pnlMonthly.Size = ((System.Drawing.Size)(resources.GetObject("pnlMonthly.Size")));
			this.pnlMonthly.TabIndex = ((int)(resources.GetObject("pnlMonthly.TabIndex")));
			this.pnlMonthly.Visible = ((bool)(resources.GetObject("pnlMonthly.Visible")));
			this.cmbMonthly.AccessibleDescription = resources.GetString("cmbMonthly.AccessibleDescription");
			this.cmbMonthly.AccessibleName = resources.GetString("cmbMonthly.AccessibleName");
			this.cmbMonthly.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("cmbMonthly.Anchor")));
			this.cmbMonthly.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cmbMonthly.BackgroundImage")));
			this.cmbMonthly.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("cmbMonthly.Dock")));
			this.cmbMonthly.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbMonthly.Enabled = ((bool)(resources.GetObject("cmbMonthly.Enabled")));
			this.cmbMonthly.Font = ((System.Drawing.Font)(resources.GetObject("cmbMonthly.Font")));
			this.cmbMonthly.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("cmbMonthly.ImeMode")));
			this.cmbMonthly.IntegralHeight = ((bool)(resources.GetObject("cmbMonthly.IntegralHeight")));
			this.cmbMonthly.ItemHeight = ((int)(resources.GetObject("cmbMonthly.ItemHeight")));
			this.cmbMonthly.Items.AddRange(new object[] {
															resources.GetString("cmbMonthly.Items"),
															resources.GetString("cmbMonthly.Items1"),
															resources.GetString("cmbMonthly.Items2"),
															resources.GetString("cmbMonthly.Items3"),
															resources.GetString("cmbMonthly.Items4"),
															resources.GetString("cmbMonthly.Items5"),
															resources.GetString("cmbMonthly.Items6"),
															resources.GetString("cmbMonthly.Items7"),
															resources.GetString("cmbMonthly.Items8"),
															resources.GetString("cmbMonthly.Items9"),
															resources.GetString("cmbMonthly.Items10"),
															resources.GetString("cmbMonthly.Items11"),
															resources.GetString("cmbMonthly.Items12"),
															resources.GetString("cmbMonthly.Items13"),
															resources.GetString("cmbMonthly.Items14"),
															resources.GetString("cmbMonthly.Items15"),
															resources.GetString("cmbMonthly.Items16"),
															resources.GetString("cmbMonthly.Items17"),
															resources.GetString("cmbMonthly.Items18"),
															resources.GetString("cmbMonthly.Items19"),
															resources.GetString("cmbMonthly.Items20"),
															resources.GetString("cmbMonthly.Items21"),
															resources.GetString("cmbMonthly.Items22"),
															resources.GetString("cmbMonthly.Items23"),
															resources.GetString("cmbMonthly.Items24"),
															resources.GetString("cmbMonthly.Items25"),
															resources.GetString("cmbMonthly.Items26"),
															resources.GetString("cmbMonthly.Items27"),
															resources.GetString("cmbMonthly.Items28"),
															resources.GetString("cmbMonthly.Items29"),
															resources.GetString("cmbMonthly.Items30"),
															resources.GetString("cmbMonthly.Items31"),
															resources.GetString("cmbMonthly.Items32"),
															resources.GetString("cmbMonthly.Items33"),
															resources.GetString("cmbMonthly.Items34"),
															resources.GetString("cmbMonthly.Items35"),
															resources.GetString("cmbMonthly.Items36"),
															resources.GetString("cmbMonthly.Items37"),
															resources.GetString("cmbMonthly.Items38"),
															resources.GetString("cmbMonthly.Items39"),
															resources.GetString("cmbMonthly.Items40"),
															resources.GetString("cmbMonthly.Items41"),
															resources.GetString("cmbMonthly.Items42"),
															resources.GetString("cmbMonthly.Items43"),
															resources.GetString("cmbMonthly.Items44"),
															resources.GetString("cmbMonthly.Items45"),
															resources.GetString("cmbMonthly.Items46")});
			this.cmbMonthly.Location = ((System.Drawing.Point)(resources.GetObject("cmbMonthly.Location")));
			this.cmbMonthly.MaxDropDownItems = ((int)(resources.GetObject("cmbMonthly.MaxDropDownItems")));
			this.cmbMonthly.MaxLength = ((int)(resources.GetObject("cmbMonthly.MaxLength")));
			this.cmbMonthly.Name = "cmbMonthly";
			this.cmbMonthly.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cmbMonthly.RightToLeft")));
			this.cmbMonthly.Size = ((System.Drawing.Size)(resources.GetObject("cmbMonthly.Size")));
			this.cmbMonthly.TabIndex = ((int)(resources.GetObject("cmbMonthly.TabIndex")));
			this.cmbMonthly.Text = resources.GetString("cmbMonthly.Text");
			this.cmbMonthly.Visible = ((bool)(resources.GetObject("cmbMonthly.Visible")));
			// 
			// pnlDaily
			// 
			this.pnlDaily.AccessibleDescription = resources.GetString("pnlDaily.AccessibleDescription");
			this.pnlDaily.AccessibleName = resources.GetString("pnlDaily.AccessibleName");
			this.pnlDaily.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlDaily.Anchor")));
			this.pnlDaily.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlDaily.Dock")));
			this.pnlDaily.Enabled = ((bool)(resources.GetObject("pnlDaily.Enabled")));
			this.pnlDaily.Font = ((System.Drawing.Font)(resources.GetObject("pnlDaily.Font")));
			this.pnlDaily.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlDaily.ImeMode")));
			this.pnlDaily.Location = ((System.Drawing.Point)(resources.GetObject("pnlDaily.Location")));
			this.pnlDaily.Name = "pnlDaily";
			this.pnlDaily.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlDaily.RightToLeft")));
			this.pnlDaily.Size = ((System.Drawing.Size)(resources.GetObject("pnlDaily.Size")));
			this.pnlDaily.TabIndex = ((int)(resources.GetObject("pnlDaily.TabIndex")));
			this.pnlDaily.Visible = ((bool)(resources.GetObject("pnlDaily.Visible")));
			this.dtpTime.AccessibleDescription = resources.GetString("dtpTime.AccessibleDescription");
			this.dtpTime.AccessibleName = resources.GetString("dtpTime.AccessibleName");
			this.dtpTime.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("dtpTime.Anchor")));
			this.dtpTime.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("dtpTime.Dock")));
			this.dtpTime.DropDownAlign = ((System.Windows.Forms.LeftRightAlignment)(resources.GetObject("dtpTime.DropDownAlign")));
			this.dtpTime.Enabled = ((bool)(resources.GetObject("dtpTime.Enabled")));
			this.dtpTime.Font = ((System.Drawing.Font)(resources.GetObject("dtpTime.Font")));
			this.dtpTime.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("dtpTime.ImeMode")));
			this.dtpTime.Location = ((System.Drawing.Point)(resources.GetObject("dtpTime.Location")));
			this.dtpTime.MaxDate = ((System.DateTime)(resources.GetObject("dtpTime.MaxDate")));
			this.dtpTime.MinDate = ((System.DateTime)(resources.GetObject("dtpTime.MinDate")));
			this.dtpTime.Name = "dtpTime";
			this.dtpTime.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("dtpTime.RightToLeft")));
			this.dtpTime.ShowUpDown = ((bool)(resources.GetObject("dtpTime.ShowUpDown")));
			this.dtpTime.Size = ((System.Drawing.Size)(resources.GetObject("dtpTime.Size")));
			this.dtpTime.TabIndex = ((int)(resources.GetObject("dtpTime.TabIndex")));
			this.dtpTime.Value = ((System.DateTime)(resources.GetObject("dtpTime.Value")));
			this.dtpTime.Visible = ((bool)(resources.GetObject("dtpTime.Visible")));
			// 
			// pnlWeekly
			// 
			this.pnlWeekly.AccessibleDescription = resources.GetString("pnlWeekly.AccessibleDescription");
			this.pnlWeekly.AccessibleName = resources.GetString("pnlWeekly.AccessibleName");
			this.pnlWeekly.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlWeekly.Anchor")));
			this.pnlWeekly.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlWeekly.Dock")));
			this.pnlWeekly.Enabled = ((bool)(resources.GetObject("pnlWeekly.Enabled")));
			this.pnlWeekly.Font = ((System.Drawing.Font)(resources.GetObject("pnlWeekly.Font")));
			this.pnlWeekly.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlWeekly.ImeMode")));
			this.pnlWeekly.Location = ((System.Drawing.Point)(resources.GetObject("pnlWeekly.Location")));
			this.pnlWeekly.Name = "pnlWeekly";
			this.pnlWeekly.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlWeekly.RightToLeft")));
			this.pnlWeekly.Size = ((System.Drawing.Size)(resources.GetObject("pnlWeekly.Size")));
			this.pnlWeekly.TabIndex = ((int)(resources.GetObject("pnlWeekly.TabIndex")));
			this.pnlWeekly.Visible = ((bool)(resources.GetObject("pnlWeekly.Visible")));
			this.cmbWeekly.AccessibleDescription = resources.GetString("cmbWeekly.AccessibleDescription");
			this.cmbWeekly.AccessibleName = resources.GetString("cmbWeekly.AccessibleName");
			this.cmbWeekly.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("cmbWeekly.Anchor")));
			this.cmbWeekly.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cmbWeekly.BackgroundImage")));
			this.cmbWeekly.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("cmbWeekly.Dock")));
			this.cmbWeekly.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbWeekly.Enabled = ((bool)(resources.GetObject("cmbWeekly.Enabled")));
			this.cmbWeekly.Font = ((System.Drawing.Font)(resources.GetObject("cmbWeekly.Font")));
			this.cmbWeekly.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("cmbWeekly.ImeMode")));
			this.cmbWeekly.IntegralHeight = ((bool)(resources.GetObject("cmbWeekly.IntegralHeight")));
			this.cmbWeekly.ItemHeight = ((int)(resources.GetObject("cmbWeekly.ItemHeight")));
			this.cmbWeekly.Items.AddRange(new object[] {
														   resources.GetString("cmbWeekly.Items"),
														   resources.GetString("cmbWeekly.Items1"),
														   resources.GetString("cmbWeekly.Items2"),
														   resources.GetString("cmbWeekly.Items3"),
														   resources.GetString("cmbWeekly.Items4"),
														   resources.GetString("cmbWeekly.Items5"),
														   resources.GetString("cmbWeekly.Items6"),
														   resources.GetString("cmbWeekly.Items7")});
			this.cmbWeekly.Location = ((System.Drawing.Point)(resources.GetObject("cmbWeekly.Location")));
			this.cmbWeekly.MaxDropDownItems = ((int)(resources.GetObject("cmbWeekly.MaxDropDownItems")));
			this.cmbWeekly.MaxLength = ((int)(resources.GetObject("cmbWeekly.MaxLength")));
			this.cmbWeekly.Name = "cmbWeekly";
			this.cmbWeekly.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cmbWeekly.RightToLeft")));
			this.cmbWeekly.Size = ((System.Drawing.Size)(resources.GetObject("cmbWeekly.Size")));
			this.cmbWeekly.TabIndex = ((int)(resources.GetObject("cmbWeekly.TabIndex")));
			this.cmbWeekly.Text = resources.GetString("cmbWeekly.Text");
			this.cmbWeekly.Visible = ((bool)(resources.GetObject("cmbWeekly.Visible")));
			// 
			// pnlHourly
			// 
			this.pnlHourly.AccessibleDescription = resources.GetString("pnlHourly.AccessibleDescription");
			this.pnlHourly.AccessibleName = resources.GetString("pnlHourly.AccessibleName");
			this.pnlHourly.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlHourly.Anchor")));
			this.pnlHourly.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlHourly.Dock")));
			this.pnlHourly.Enabled = ((bool)(resources.GetObject("pnlHourly.Enabled")));
			this.pnlHourly.Font = ((System.Drawing.Font)(resources.GetObject("pnlHourly.Font")));
			this.pnlHourly.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlHourly.ImeMode")));
			this.pnlHourly.Location = ((System.Drawing.Point)(resources.GetObject("pnlHourly.Location")));
			this.pnlHourly.Name = "pnlHourly";
			this.pnlHourly.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlHourly.RightToLeft")));
			this.pnlHourly.Size = ((System.Drawing.Size)(resources.GetObject("pnlHourly.Size")));
			this.pnlHourly.TabIndex = ((int)(resources.GetObject("pnlHourly.TabIndex")));
			this.pnlHourly.Visible = ((bool)(resources.GetObject("pnlHourly.Visible")));
			this.cmbEveryHrs.AccessibleDescription = resources.GetString("cmbEveryHrs.AccessibleDescription");
			this.cmbEveryHrs.AccessibleName = resources.GetString("cmbEveryHrs.AccessibleName");
			this.cmbEveryHrs.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("cmbEveryHrs.Anchor")));
			this.cmbEveryHrs.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cmbEveryHrs.BackgroundImage")));
			this.cmbEveryHrs.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("cmbEveryHrs.Dock")));
			this.cmbEveryHrs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbEveryHrs.Enabled = ((bool)(resources.GetObject("cmbEveryHrs.Enabled")));
			this.cmbEveryHrs.Font = ((System.Drawing.Font)(resources.GetObject("cmbEveryHrs.Font")));
			this.cmbEveryHrs.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("cmbEveryHrs.ImeMode")));
			this.cmbEveryHrs.IntegralHeight = ((bool)(resources.GetObject("cmbEveryHrs.IntegralHeight")));
			this.cmbEveryHrs.ItemHeight = ((int)(resources.GetObject("cmbEveryHrs.ItemHeight")));
			this.cmbEveryHrs.Items.AddRange(new object[] {
															 resources.GetString("cmbEveryHrs.Items"),
															 resources.GetString("cmbEveryHrs.Items1"),
															 resources.GetString("cmbEveryHrs.Items2"),
															 resources.GetString("cmbEveryHrs.Items3"),
															 resources.GetString("cmbEveryHrs.Items4")});
			this.cmbEveryHrs.Location = ((System.Drawing.Point)(resources.GetObject("cmbEveryHrs.Location")));
			this.cmbEveryHrs.MaxDropDownItems = ((int)(resources.GetObject("cmbEveryHrs.MaxDropDownItems")));
			this.cmbEveryHrs.MaxLength = ((int)(resources.GetObject("cmbEveryHrs.MaxLength")));
			this.cmbEveryHrs.Name = "cmbEveryHrs";
			this.cmbEveryHrs.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cmbEveryHrs.RightToLeft")));
			this.cmbEveryHrs.Size = ((System.Drawing.Size)(resources.GetObject("cmbEveryHrs.Size")));
			this.cmbEveryHrs.TabIndex = ((int)(resources.GetObject("cmbEveryHrs.TabIndex")));
			this.cmbEveryHrs.Text = resources.GetString("cmbEveryHrs.Text");
			this.cmbEveryHrs.Visible = ((bool)(resources.GetObject("cmbEveryHrs.Visible")));
			// 
			// lblFrequency
			// 
			this.lblFrequency.AccessibleDescription = resources.GetString("lblFrequency.AccessibleDescription");
			this.lblFrequency.AccessibleName = resources.GetString("lblFrequency.AccessibleName");
			this.lblFrequency.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblFrequency.Anchor")));
			this.lblFrequency.AutoSize = ((bool)(resources.GetObject("lblFrequency.AutoSize")));
			this.lblFrequency.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblFrequency.Dock")));
			this.lblFrequency.Enabled = ((bool)(resources.GetObject("lblFrequency.Enabled")));
			this.lblFrequency.Font = ((System.Drawing.Font)(resources.GetObject("lblFrequency.Font")));
			this.lblFrequency.Image = ((System.Drawing.Image)(resources.GetObject("lblFrequency.Image")));
			this.lblFrequency.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblFrequency.ImageAlign")));
			this.lblFrequency.ImageIndex = ((int)(resources.GetObject("lblFrequency.ImageIndex")));
			this.lblFrequency.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblFrequency.ImeMode")));
			this.lblFrequency.Location = ((System.Drawing.Point)(resources.GetObject("lblFrequency.Location")));
			this.lblFrequency.Name = "lblFrequency";
			this.lblFrequency.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblFrequency.RightToLeft")));
			this.lblFrequency.Size = ((System.Drawing.Size)(resources.GetObject("lblFrequency.Size")));
			this.lblFrequency.TabIndex = ((int)(resources.GetObject("lblFrequency.TabIndex")));
			this.lblFrequency.Text = resources.GetString("lblFrequency.Text");
			this.lblFrequency.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblFrequency.TextAlign")));
			this.lblFrequency.Visible = ((bool)(resources.GetObject("lblFrequency.Visible")));
			// 
			// lblTiming
			// 
			this.lblTiming.AccessibleDescription = resources.GetString("lblTiming.AccessibleDescription");
			this.lblTiming.AccessibleName = resources.GetString("lblTiming.AccessibleName");
			this.lblTiming.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblTiming.Anchor")));
			this.lblTiming.AutoSize = ((bool)(resources.GetObject("lblTiming.AutoSize")));
			this.lblTiming.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblTiming.Dock")));
			this.lblTiming.Enabled = ((bool)(resources.GetObject("lblTiming.Enabled")));
			this.lblTiming.Font = ((System.Drawing.Font)(resources.GetObject("lblTiming.Font")));
			this.lblTiming.Image = ((System.Drawing.Image)(resources.GetObject("lblTiming.Image")));
			this.lblTiming.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblTiming.ImageAlign")));
			this.lblTiming.ImageIndex = ((int)(resources.GetObject("lblTiming.ImageIndex")));
			this.lblTiming.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblTiming.ImeMode")));
			this.lblTiming.Location = ((System.Drawing.Point)(resources.GetObject("lblTiming.Location")));
			this.lblTiming.Name = "lblTiming";
			this.lblTiming.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblTiming.RightToLeft")));
			this.lblTiming.Size = ((System.Drawing.Size)(resources.GetObject("lblTiming.Size")));
			this.lblTiming.TabIndex = ((int)(resources.GetObject("lblTiming.TabIndex")));
			this.lblTiming.Text = resources.GetString("lblTiming.Text");
			this.lblTiming.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblTiming.TextAlign")));
			this.lblTiming.Visible = ((bool)(resources.GetObject("lblTiming.Visible")));
			// 
			// cmbFrequency
			// 
			this.cmbFrequency.AccessibleDescription = resources.GetString("cmbFrequency.AccessibleDescription");
			this.cmbFrequency.AccessibleName = resources.GetString("cmbFrequency.AccessibleName");
			this.cmbFrequency.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("cmbFrequency.Anchor")));
			this.cmbFrequency.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("cmbFrequency.BackgroundImage")));
			this.cmbFrequency.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("cmbFrequency.Dock")));
			this.cmbFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFrequency.Enabled = ((bool)(resources.GetObject("cmbFrequency.Enabled")));
			this.cmbFrequency.Font = ((System.Drawing.Font)(resources.GetObject("cmbFrequency.Font")));
			this.cmbFrequency.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("cmbFrequency.ImeMode")));
			this.cmbFrequency.IntegralHeight = ((bool)(resources.GetObject("cmbFrequency.IntegralHeight")));
			this.cmbFrequency.ItemHeight = ((int)(resources.GetObject("cmbFrequency.ItemHeight")));
			this.cmbFrequency.Items.AddRange(new object[] {
															  resources.GetString("cmbFrequency.Items"),
															  resources.GetString("cmbFrequency.Items1"),
															  resources.GetString("cmbFrequency.Items2"),
															  resources.GetString("cmbFrequency.Items3")});
			this.cmbFrequency.Location = ((System.Drawing.Point)(resources.GetObject("cmbFrequency.Location")));
			this.cmbFrequency.MaxDropDownItems = ((int)(resources.GetObject("cmbFrequency.MaxDropDownItems")));
			this.cmbFrequency.MaxLength = ((int)(resources.GetObject("cmbFrequency.MaxLength")));
			this.cmbFrequency.Name = "cmbFrequency";
			this.cmbFrequency.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("cmbFrequency.RightToLeft")));
			this.cmbFrequency.Size = ((System.Drawing.Size)(resources.GetObject("cmbFrequency.Size")));
			this.cmbFrequency.TabIndex = ((int)(resources.GetObject("cmbFrequency.TabIndex")));
			this.cmbFrequency.Text = resources.GetString("cmbFrequency.Text");
			this.cmbFrequency.Visible = ((bool)(resources.GetObject("cmbFrequency.Visible")));
			this.cmbFrequency.SelectedIndexChanged += new System.EventHandler(this.cmbFrequency_SelectedIndexChanged);
			// 
			// BitDefenderSheduleEdit
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.cmbFrequency);
			this.Controls.Add(this.lblFrequency);
			this.Controls.Add(this.lblTiming);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "BitDefenderSheduleEdit";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.Controls.SetChildIndex(this.lblTiming, 0);
			this.Controls.SetChildIndex(this.lblFrequency, 0);
			this.Controls.SetChildIndex(this.cmbFrequency, 0);
			this.Controls.SetChildIndex(this.pnlHourly, 0);
			this.Controls.SetChildIndex(this.pnlWeekly, 0);
			this.Controls.SetChildIndex(this.pnlDaily, 0);
			this.Controls.SetChildIndex(this.pnlMonthly, 0);
			this.pnlMonthly.ResumeLayout(false);
			this.pnlDaily.ResumeLayout(false);
			this.pnlWeekly.ResumeLayout(false);
			this.pnlHourly.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void cmbFrequency_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.FrequencyChecked();

			// Weekly and monthly use two rows: their own panel at y=32, with the daily panel below
			// at y=59. The label sits at y=37 beside the upper row. Hourly and daily use only the
			// single row at y=59.
			switch(this.ScheduleFrequency)
			{
				case CalnoNo.TaskSheduler.BaseSheduleEdit.Frequency.Hourly:
					this.lblTiming.Location = new Point(8,64);
					this.pnlHourly.Location = new Point(104,59);
					break;
				case CalnoNo.TaskSheduler.BaseSheduleEdit.Frequency.Daily:
					this.lblTiming.Location = new Point(8,64);
					this.pnlDaily.Location = new Point(104,59);
					break;
				case CalnoNo.TaskSheduler.BaseSheduleEdit.Frequency.Weekly:
					this.lblTiming.Location = new Point(8,37);
					this.pnlWeekly.Location = new Point(104,32);
					this.pnlDaily.Location = new Point(104,59);
					break;
				case CalnoNo.TaskSheduler.BaseSheduleEdit.Frequency.Monthly:
					this.lblTiming.Location = new Point(8,37);
					this.pnlMonthly.Location = new Point(104,32);
					this.pnlDaily.Location = new Point(104,59);
					break;
				default:
					// An index that matches none of the four cases throws here.
					throw new System.NotSupportedException();
			}
		}

		protected override CalnoNo.TaskSheduler.BaseSheduleEdit.Frequency ScheduleFrequency
		{
			get
			{
				return (CalnoNo.TaskSheduler.BaseSheduleEdit.Frequency)this.cmbFrequency.SelectedIndex;
			}
			set
			{
				// Setting a different index raises SelectedIndexChanged, which repositions the
				// panels.
				this.cmbFrequency.SelectedIndex = (int)value;
			}
		}
	}
}
