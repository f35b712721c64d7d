/*
 * A schedule editor control that adds frequency radio buttons and a timing group box to
 * SimpleSheduleEdit. The constructor moves the inherited timing panels into grpTiming. Size-change
 * handlers then position the radio buttons and panels proportionally. ScheduleFrequency maps
 * between the checked radio button and a Frequency value. Each radio change reruns the timing
 * layout before notifying the base class through FrequencyChecked().
 */
using DorbeVex.Client.Library.UI.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;
using VALSAFEN.Integration.Scheduler2;

namespace CalnoNo.TaskSheduler {
    public class SheduleEdit : SimpleSheduleEdit {
        private TransparentGroupBox grpTiming;
        private System.ComponentModel.Container components = null;
        private TransparentGroupBox grpFrequency;
        private RadioButton rdoMonthly;
        private RadioButton rdoWeekly;
        private RadioButton rdoDaily;
        private RadioButton rdoHourly;

        public SheduleEdit() {
            InitializeComponent();


            // A control has one parent, so adding each panel to grpTiming takes it out of this
            // control's collection and positions it relative to the group box.
            grpTiming.Controls.Clear();
            grpTiming.Controls.Add(pnlHourly);
            grpTiming.Controls.Add(pnlDaily);
            grpTiming.Controls.Add(pnlWeekly);
            grpTiming.Controls.Add(pnlMonthly);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SheduleEdit));
            this.grpTiming = new TransparentGroupBox();
            this.grpFrequency = new TransparentGroupBox();
            this.rdoMonthly = new System.Windows.Forms.RadioButton();
            this.rdoWeekly = new System.Windows.Forms.RadioButton();
            this.rdoDaily = new System.Windows.Forms.RadioButton();
            this.rdoHourly = new System.Windows.Forms.RadioButton();
            pnlMonthly.SuspendLayout();
            pnlDaily.SuspendLayout();
            pnlWeekly.SuspendLayout();
            pnlHourly.SuspendLayout();
            this.grpFrequency.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMonthly
            // 
            this.pnlMonthly.Location = ((System.Drawing.Point)(resources.GetObject("pnlMonthly.Location")));
            this.pnlMonthly.Name = "pnlMonthly";
            this.cmbMonthly.Name = "cmbMonthly";
            // 
            // pnlDaily
            // 
            this.pnlDaily.Location = ((System.Drawing.Point)(resources.GetObject("pnlDaily.Location")));
            this.pnlDaily.Name = "pnlDaily";
            this.dtpTime.Name = "dtpTime";
            // 
            // pnlWeekly
            // 
            this.pnlWeekly.Location = ((System.Drawing.Point)(resources.GetObject("pnlWeekly.Location")));
            this.pnlWeekly.Name = "pnlWeekly";
            this.cmbWeekly.Name = "cmbWeekly";
            // 
            // pnlHourly
            // 
            this.pnlHourly.Location = ((System.Drawing.Point)(resources.GetObject("pnlHourly.Location")));
            this.pnlHourly.Name = "pnlHourly";
            this.cmbEveryHrs.Name = "cmbEveryHrs";
            // 
            // grpTiming
            // 
            this.grpTiming.AccessibleDescription = ((string)(resources.GetObject("grpTiming.AccessibleDescription")));
            this.grpTiming.AccessibleName = ((string)(resources.GetObject("grpTiming.AccessibleName")));
            this.grpTiming.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("grpTiming.Anchor")));
            this.grpTiming.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("grpTiming.BackgroundImage")));
            this.grpTiming.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("grpTiming.Dock")));
            this.grpTiming.Enabled = ((bool)(resources.GetObject("grpTiming.Enabled")));
            this.grpTiming.Font = ((System.Drawing.Font)(resources.GetObject("grpTiming.Font")));
            this.grpTiming.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("grpTiming.ImeMode")));
            this.grpTiming.Location = ((System.Drawing.Point)(resources.GetObject("grpTiming.Location")));
            this.grpTiming.Name = "grpTiming";
            this.grpTiming.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("grpTiming.RightToLeft")));
            this.grpTiming.Size = ((System.Drawing.Size)(resources.GetObject("grpTiming.Size")));
            this.grpTiming.TabIndex = ((int)(resources.GetObject("grpTiming.TabIndex")));
            this.grpTiming.TabStop = false;
            this.grpTiming.Text = resources.GetString("grpTiming.Text");
            this.grpTiming.Visible = ((bool)(resources.GetObject("grpTiming.Visible")));
            this.grpTiming.Resize += new System.EventHandler(this.grpTiming_Resize);
            // 
            // grpFrequency
            // 
            this.grpFrequency.AccessibleDescription = ((string)(resources.GetObject("grpFrequency.AccessibleDescription")));
            this.grpFrequency.AccessibleName = ((string)(resources.GetObject("grpFrequency.AccessibleName")));
            this.grpFrequency.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("grpFrequency.Anchor")));
            this.grpFrequency.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("grpFrequency.BackgroundImage")));
            this.grpFrequency.Controls.Add(this.rdoMonthly);
            this.grpFrequency.Controls.Add(this.rdoWeekly);
            this.grpFrequency.Controls.Add(this.rdoDaily);
            this.grpFrequency.Controls.Add(this.rdoHourly);
            this.grpFrequency.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("grpFrequency.Dock")));
            this.grpFrequency.Enabled = ((bool)(resources.GetObject("grpFrequency.Enabled")));
            this.grpFrequency.Font = ((System.Drawing.Font)(resources.GetObject("grpFrequency.Font")));
            this.grpFrequency.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("grpFrequency.ImeMode")));
            this.grpFrequency.Location = ((System.Drawing.Point)(resources.GetObject("grpFrequency.Location")));
            this.grpFrequency.Name = "grpFrequency";
            this.grpFrequency.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("grpFrequency.RightToLeft")));
            this.grpFrequency.Size = ((System.Drawing.Size)(resources.GetObject("grpFrequency.Size")));
            this.grpFrequency.TabIndex = ((int)(resources.GetObject("grpFrequency.TabIndex")));
            this.grpFrequency.TabStop = false;
            this.grpFrequency.Text = resources.GetString("grpFrequency.Text");
            this.grpFrequency.Visible = ((bool)(resources.GetObject("grpFrequency.Visible")));
            this.grpFrequency.SizeChanged += new System.EventHandler(this.gboFrequency_SizeChanged);
            // 
            // rdoMonthly
            // 
            this.rdoMonthly.AccessibleDescription = ((string)(resources.GetObject("rdoMonthly.AccessibleDescription")));
            this.rdoMonthly.AccessibleName = ((string)(resources.GetObject("rdoMonthly.AccessibleName")));
            this.rdoMonthly.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("rdoMonthly.Anchor")));
            this.rdoMonthly.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("rdoMonthly.Appearance")));
            this.rdoMonthly.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rdoMonthly.BackgroundImage")));
            this.rdoMonthly.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rdoMonthly.CheckAlign")));
            this.rdoMonthly.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("rdoMonthly.Dock")));
            this.rdoMonthly.Enabled = ((bool)(resources.GetObject("rdoMonthly.Enabled")));
            this.rdoMonthly.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("rdoMonthly.FlatStyle")));
            this.rdoMonthly.Font = ((System.Drawing.Font)(resources.GetObject("rdoMonthly.Font")));
            this.rdoMonthly.Image = ((System.Drawing.Image)(resources.GetObject("rdoMonthly.Image")));
            this.rdoMonthly.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rdoMonthly.ImageAlign")));
            this.rdoMonthly.ImageIndex = ((int)(resources.GetObject("rdoMonthly.ImageIndex")));
            this.rdoMonthly.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("rdoMonthly.ImeMode")));
            this.rdoMonthly.Location = ((System.Drawing.Point)(resources.GetObject("rdoMonthly.Location")));
            this.rdoMonthly.Name = "rdoMonthly";
            this.rdoMonthly.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("rdoMonthly.RightToLeft")));
            this.rdoMonthly.Size = ((System.Drawing.Size)(resources.GetObject("rdoMonthly.Size")));
            this.rdoMonthly.TabIndex = ((int)(resources.GetObject("rdoMonthly.TabIndex")));
            this.rdoMonthly.Text = resources.GetString("rdoMonthly.Text");
            this.rdoMonthly.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rdoMonthly.TextAlign")));
            this.rdoMonthly.Visible = ((bool)(resources.GetObject("rdoMonthly.Visible")));
            this.rdoMonthly.CheckedChanged += new System.EventHandler(this.FrequencyChecked);
            // 
            // rdoWeekly
            // 
            this.rdoWeekly.AccessibleDescription = ((string)(resources.GetObject("rdoWeekly.AccessibleDescription")));
            this.rdoWeekly.AccessibleName = ((string)(resources.GetObject("rdoWeekly.AccessibleName")));
            this.rdoWeekly.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("rdoWeekly.Anchor")));
            this.rdoWeekly.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("rdoWeekly.Appearance")));
            this.rdoWeekly.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rdoWeekly.BackgroundImage")));
            this.rdoWeekly.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rdoWeekly.CheckAlign")));
            this.rdoWeekly.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("rdoWeekly.Dock")));
            this.rdoWeekly.Enabled = ((bool)(resources.GetObject("rdoWeekly.Enabled")));
            this.rdoWeekly.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("rdoWeekly.FlatStyle")));
            this.rdoWeekly.Font = ((System.Drawing.Font)(resources.GetObject("rdoWeekly.Font")));
            this.rdoWeekly.Image = ((System.Drawing.Image)(resources.GetObject("rdoWeekly.Image")));
            this.rdoWeekly.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rdoWeekly.ImageAlign")));
            this.rdoWeekly.ImageIndex = ((int)(resources.GetObject("rdoWeekly.ImageIndex")));
            this.rdoWeekly.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("rdoWeekly.ImeMode")));
            this.rdoWeekly.Location = ((System.Drawing.Point)(resources.GetObject("rdoWeekly.Location")));
            this.rdoWeekly.Name = "rdoWeekly";
            this.rdoWeekly.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("rdoWeekly.RightToLeft")));
            this.rdoWeekly.Size = ((System.Drawing.Size)(resources.GetObject("rdoWeekly.Size")));
            this.rdoWeekly.TabIndex = ((int)(resources.GetObject("rdoWeekly.TabIndex")));
            this.rdoWeekly.Text = resources.GetString("rdoWeekly.Text");
            this.rdoWeekly.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rdoWeekly.TextAlign")));
            this.rdoWeekly.Visible = ((bool)(resources.GetObject("rdoWeekly.Visible")));
            this.rdoWeekly.CheckedChanged += new System.EventHandler(this.FrequencyChecked);
            // 
            // rdoDaily
            // 
            this.rdoDaily.AccessibleDescription = ((string)(resources.GetObject("rdoDaily.AccessibleDescription")));
            this.rdoDaily.AccessibleName = ((string)(resources.GetObject("rdoDaily.AccessibleName")));
            this.rdoDaily.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("rdoDaily.Anchor")));
            this.rdoDaily.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("rdoDaily.Appearance")));
            this.rdoDaily.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rdoDaily.BackgroundImage")));
            this.rdoDaily.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rdoDaily.CheckAlign")));
            this.rdoDaily.Checked = true;
            this.rdoDaily.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("rdoDaily.Dock")));
            this.rdoDaily.Enabled = ((bool)(resources.GetObject("rdoDaily.Enabled")));
            this.rdoDaily.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("rdoDaily.FlatStyle")));
            this.rdoDaily.Font = ((System.Drawing.Font)(resources.GetObject("rdoDaily.Font")));
            this.rdoDaily.Image = ((System.Drawing.Image)(resources.GetObject("rdoDaily.Image")));
            this.rdoDaily.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rdoDaily.ImageAlign")));
            this.rdoDaily.ImageIndex = ((int)(resources.GetObject("rdoDaily.ImageIndex")));
            this.rdoDaily.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("rdoDaily.ImeMode")));
            this.rdoDaily.Location = ((System.Drawing.Point)(resources.GetObject("rdoDaily.Location")));
            this.rdoDaily.Name = "rdoDaily";
            this.rdoDaily.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("rdoDaily.RightToLeft")));
            this.rdoDaily.Size = ((System.Drawing.Size)(resources.GetObject("rdoDaily.Size")));
            this.rdoDaily.TabIndex = ((int)(resources.GetObject("rdoDaily.TabIndex")));
            this.rdoDaily.TabStop = true;
            this.rdoDaily.Text = resources.GetString("rdoDaily.Text");
            this.rdoDaily.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rdoDaily.TextAlign")));
            this.rdoDaily.Visible = ((bool)(resources.GetObject("rdoDaily.Visible")));
            this.rdoDaily.CheckedChanged += new System.EventHandler(this.FrequencyChecked);
            // 
            // rdoHourly
            // 
            this.rdoHourly.AccessibleDescription = ((string)(resources.GetObject("rdoHourly.AccessibleDescription")));
            this.rdoHourly.AccessibleName = ((string)(resources.GetObject("rdoHourly.AccessibleName")));
            this.rdoHourly.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("rdoHourly.Anchor")));
            this.rdoHourly.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("rdoHourly.Appearance")));
            this.rdoHourly.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rdoHourly.BackgroundImage")));
            this.rdoHourly.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rdoHourly.CheckAlign")));
            this.rdoHourly.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("rdoHourly.Dock")));
            this.rdoHourly.Enabled = ((bool)(resources.GetObject("rdoHourly.Enabled")));
            this.rdoHourly.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("rdoHourly.FlatStyle")));
            this.rdoHourly.Font = ((System.Drawing.Font)(resources.GetObject("rdoHourly.Font")));
            this.rdoHourly.Image = ((System.Drawing.Image)(resources.GetObject("rdoHourly.Image")));
            this.rdoHourly.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rdoHourly.ImageAlign")));
            this.rdoHourly.ImageIndex = ((int)(resources.GetObject("rdoHourly.ImageIndex")));
            this.rdoHourly.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("rdoHourly.ImeMode")));
            this.rdoHourly.Location = ((System.Drawing.Point)(resources.GetObject("rdoHourly.Location")));
            this.rdoHourly.Name = "rdoHourly";
            this.rdoHourly.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("rdoHourly.RightToLeft")));
            this.rdoHourly.Size = ((System.Drawing.Size)(resources.GetObject("rdoHourly.Size")));
            this.rdoHourly.TabIndex = ((int)(resources.GetObject("rdoHourly.TabIndex")));
            this.rdoHourly.Text = resources.GetString("rdoHourly.Text");
            this.rdoHourly.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rdoHourly.TextAlign")));
            this.rdoHourly.Visible = ((bool)(resources.GetObject("rdoHourly.Visible")));
            this.rdoHourly.CheckedChanged += new System.EventHandler(this.FrequencyChecked);
            // 
            // SheduleEdit
            // 
            this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
            this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.grpTiming);
            this.Controls.Add(this.grpFrequency);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "SheduleEdit";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.SizeChanged += new System.EventHandler(this.SheduleEdit_SizeChanged);
            this.Controls.SetChildIndex(this.grpFrequency, 0);
            this.Controls.SetChildIndex(this.grpTiming, 0);
            this.Controls.SetChildIndex(this.pnlHourly, 0);
            this.Controls.SetChildIndex(this.pnlWeekly, 0);
            this.Controls.SetChildIndex(this.pnlDaily, 0);
            this.Controls.SetChildIndex(this.pnlMonthly, 0);
            pnlMonthly.ResumeLayout(false);
            pnlDaily.ResumeLayout(false);
            pnlWeekly.ResumeLayout(false);
            pnlHourly.ResumeLayout(false);
            this.grpFrequency.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Spreads the four buttons evenly in the leftover height. With Height 172, subHeight is
        /// (172-72-10)/4 = 22, so the tops are 21, 61, 101 and 141, spaced 18 + 22 apart.
        /// </summary>
        private void gboFrequency_SizeChanged(object sender, EventArgs e) {
            Control[] ctlArr =
                new Control[] { rdoHourly, rdoDaily, rdoWeekly, rdoMonthly };
            int otherHeight = 72;
            int subHeight = (grpFrequency.Height - otherHeight - 10) / 4;

            for (int i = 0; i < ctlArr.Length; i++) {
                Control ctl = ctlArr[i];
                ctl.Top = 10 + subHeight / 2 + i * (18 + subHeight);
            }
        }

        /// <summary>
        /// Daily centres pnlDaily. Weekly or monthly raises it to one third, with the weekly and
        /// monthly panels at two thirds. Hourly leaves pnlDaily where it was. With Height 120 and a
        /// 24-high pnlDaily, daily gives Y 48 and weekly gives Y 28.
        /// </summary>
        private void grpTiming_Resize(object sender, EventArgs e) {
            pnlHourly.Location = new Point(3,
                grpTiming.Height / 2 - pnlDaily.Height / 2);

            if (rdoDaily.Checked)
                pnlDaily.Location = new Point(3, grpTiming.Height / 2 - pnlDaily.Height / 2);
            else if (rdoWeekly.Checked || rdoMonthly.Checked)
                pnlDaily.Location = new Point(3, grpTiming.Height / 3 - pnlDaily.Height / 2);

            pnlMonthly.Location = new Point(3, 2 * grpTiming.Height / 3 - pnlMonthly.Height / 2);

            pnlWeekly.Location = new Point(3,
                2 * grpTiming.Height / 3 - pnlWeekly.Height / 2);

        }

        /// <summary>
        /// With Width 400, grpFrequency is 120 wide and grpTiming is 272 wide, starting 8 pixels
        /// right of grpFrequency.
        /// </summary>
        private void SheduleEdit_SizeChanged(object sender, EventArgs e) {
            const int SPACE = 8;

            grpFrequency.Width = (int)(0.3 * Width);

            grpTiming.Location = new Point(grpFrequency.Right + SPACE, grpTiming.Location.Y);
            grpTiming.Width = Width - SPACE - grpFrequency.Width;
        }

        /// <summary>
        /// The getter throws if no button is checked. The setter throws for any value other than
        /// the four handled.
        /// </summary>
        protected override Frequency ScheduleFrequency {
            get { 
                if (rdoHourly.Checked)
                    return Frequency.Hourly;
                else if (rdoDaily.Checked)
                    return Frequency.Daily;
                else if (rdoWeekly.Checked )
                    return Frequency.Weekly;
                else if (rdoMonthly.Checked)
                    return Frequency.Monthly;
                else
                    throw new NotSupportedException("Not selected scheduler time");
            }
            set {
                switch (value) {
                    case Frequency.Daily:
                        rdoDaily.Checked = true;
                        break;
                    case Frequency.Hourly:
                        rdoHourly.Checked = true;
                        break;
                    case Frequency.Weekly:
                        rdoWeekly.Checked = true;
                        break;
                    case Frequency.Monthly:
                        rdoMonthly.Checked = true;
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// Layout runs for both the unchecked and the newly checked button. The base notification
        /// fires only for the checked one, so it runs once per change.
        /// </summary>
        private void FrequencyChecked(object sender, EventArgs e) {
            grpTiming_Resize(sender, e);
            RadioButton rdo = (RadioButton)sender;
            if (!rdo.Checked) return;

            FrequencyChecked();
        }

        public override void SetTransparent() {
            base.SetTransparent();
            grpTiming.SetTransparent();
            grpFrequency.SetTransparent();
        }



    }
}
