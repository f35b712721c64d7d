/*
 * Lets the user pick an hourly, daily, weekly or monthly frequency with four radio buttons and
 * places the pnlHourly, pnlDaily, pnlWeekly and pnlMonthly panels inside a timing group box. The
 * constructor runs InitializeComponent first, then moves the panels into grpTiming. Resize
 * handlers split the width between the two group boxes and spread the buttons and panels
 * vertically. Each radio-button change lays the panels out again and passes the newly checked
 * choice to FrequencyChecked().
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DorbeVex.Integration.Scheduler;

namespace DorbeVex.Client.Library.UI.UserControls
{
    public partial class ValsafenSheduleEdit : SimpleSheduleEdit
    {
        GroupBox grpTiming;
        GroupBox grpFrequency;
        RadioButton rdoMonthly;
        RadioButton rdoWeekly;
        RadioButton rdoDaily;
        RadioButton rdoHourly;

        public ValsafenSheduleEdit()
        {
            InitializeComponent();
            // Adding a panel to grpTiming takes it out of its previous parent, so the panels then
            // move and resize with the group box.
            grpTiming.Controls.Clear();
            grpTiming.Controls.Add(pnlHourly);
            grpTiming.Controls.Add(pnlDaily);
            grpTiming.Controls.Add(pnlWeekly);
            grpTiming.Controls.Add(pnlMonthly);
        }

        /// <summary>
        /// The getter tests the buttons in hourly, daily, weekly, monthly order and throws if none
        /// is checked. The setter checks the matching button and throws for any other enum value.
        /// </summary>
        protected override Frequency ScheduleFrequency
        {
            get
            {
                if (rdoHourly.Checked)
                    return Frequency.Hourly;
                if (rdoDaily.Checked)
                    return Frequency.Daily;
                if (rdoWeekly.Checked)
                    return Frequency.Weekly;
                if (rdoMonthly.Checked)
                    return Frequency.Monthly;
                throw new NotSupportedException("Not selected scheduler time");
            }
            set
            {
                switch (value)
                {
                    case Frequency.Hourly: rdoHourly.Checked = true; break;
                    case Frequency.Daily: rdoDaily.Checked = true; break;
                    case Frequency.Weekly: rdoWeekly.Checked = true; break;
                    case Frequency.Monthly: rdoMonthly.Checked = true; break;
                    default: throw new NotSupportedException();
                }
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                grpTiming.ForeColor = value;
                grpFrequency.ForeColor = value;
                rdoDaily.ForeColor = value;
                rdoHourly.ForeColor = value;
                rdoMonthly.ForeColor = value;
                rdoWeekly.ForeColor = value;
            }
        }
        #region private

        private void gboFrequency_SizeChanged(object sender, EventArgs e)
        {
            Control[] controls = new Control[] { rdoHourly, rdoDaily, rdoWeekly, rdoMonthly };
            int totalHeight = 72;
            // The 72 is four 18-pixel buttons, and integer division spreads what is left. For a
            // height of 112, top = (112 - 72 - 10) / 4 = 7, so the buttons land at 13, 38, 63 and
            // 88. Below a height of 82, top goes negative and the buttons overlap.
            int top = (grpFrequency.Height - totalHeight - 10) / 4;
            for (int i = 0; i < controls.Length; i++)
            {
                Control ctrl = controls[i];
                ctrl.Top = 10 + top / 2 + i * (18 + top);
            }
        }

        private void grpTiming_Resize(object sender, EventArgs e)
        {
            pnlHourly.Location = new Point(3, grpTiming.Height / 2 - pnlDaily.Height / 2);
            // Daily centres pnlDaily. Weekly or monthly raise it to one third of the height so
            // that it clears the weekly or monthly panel at two thirds. With hourly checked,
            // pnlDaily stays where it was.
            if (rdoDaily.Checked)
            {
                pnlDaily.Location = new Point(3, grpTiming.Height / 2 - pnlDaily.Height / 2);                
            }
            else if (rdoWeekly.Checked || rdoMonthly.Checked)
            {
                pnlDaily.Location = new Point(3, grpTiming.Height / 3 - pnlDaily.Height / 2);                                
            }
            pnlMonthly.Location = new Point(3, 2 * grpTiming.Height / 3 - pnlMonthly.Height / 2);                
            pnlWeekly.Location = new Point(3, 2 * grpTiming.Height / 3 - pnlWeekly.Height / 2);
        }

        private void SheduleEdit_SizeChanged(object sender, EventArgs e)
        {
            int distance = 8;
            // For a width of 500, grpFrequency gets 150 and grpTiming starts 8 pixels to its right
            // with a width of 500 - 8 - 150 = 342.
            grpFrequency.Width = (int)(0.30 * this.Width);
            grpTiming.Location = new Point(grpFrequency.Right + distance, grpTiming.Location.Y);
            grpTiming.Width = this.Width - distance - grpFrequency.Width;
        }

        private void FrequencyChecked(object sender, EventArgs e)
        {
            // CheckedChanged fires for both the unchecked and the newly checked button, so layout
            // runs twice, but FrequencyChecked() runs once, for the checked one.
            grpTiming_Resize(sender, e);
            RadioButton rdoFrequency = (RadioButton)sender;
            if (!rdoFrequency.Checked)
                return;
            FrequencyChecked();
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ValsafenSheduleEdit));
            this.grpTiming = new System.Windows.Forms.GroupBox();
            this.grpFrequency = new System.Windows.Forms.GroupBox();
            this.rdoMonthly = new System.Windows.Forms.RadioButton();
            this.rdoWeekly = new System.Windows.Forms.RadioButton();
            this.rdoDaily = new System.Windows.Forms.RadioButton();
            this.rdoHourly = new System.Windows.Forms.RadioButton();
            this.pnlMonthly.SuspendLayout();
            this.pnlDaily.SuspendLayout();
            this.pnlWeekly.SuspendLayout();
            this.pnlHourly.SuspendLayout();
            this.grpFrequency.SuspendLayout();
            this.SuspendLayout();
            //
            // pnlMonthly
            //
            resources.ApplyResources(this.pnlMonthly, "pnlMonthly");
            //
            // pnlDaily
            //
            resources.ApplyResources(this.pnlDaily, "pnlDaily");
            //
            // pnlWeekly
            //
            resources.ApplyResources(this.pnlWeekly, "pnlWeekly");
            //
            // pnlHourly
            //
            resources.ApplyResources(this.pnlHourly, "pnlHourly");
            //
            // grpTiming
            //
            resources.ApplyResources(this.grpTiming, "grpTiming");
            this.grpTiming.BackColor = System.Drawing.Color.Transparent;
            this.grpTiming.Name = "grpTiming";
            this.grpTiming.TabStop = false;
            this.grpTiming.Resize += new System.EventHandler(this.grpTiming_Resize);
            //
            // grpFrequency
            //
            resources.ApplyResources(this.grpFrequency, "grpFrequency");
            this.grpFrequency.BackColor = System.Drawing.Color.Transparent;
            this.grpFrequency.Controls.Add(this.rdoMonthly);
            this.grpFrequency.Controls.Add(this.rdoWeekly);
            this.grpFrequency.Controls.Add(this.rdoDaily);
            this.grpFrequency.Controls.Add(this.rdoHourly);
            this.grpFrequency.Name = "grpFrequency";
            this.grpFrequency.TabStop = false;
            this.grpFrequency.SizeChanged += new System.EventHandler(this.gboFrequency_SizeChanged);
            //
            // rdoMonthly
            //
            resources.ApplyResources(this.rdoMonthly, "rdoMonthly");
            this.rdoMonthly.Name = "rdoMonthly";
            this.rdoMonthly.CheckedChanged += new System.EventHandler(this.FrequencyChecked);
            //
            // rdoWeekly
            //
            resources.ApplyResources(this.rdoWeekly, "rdoWeekly");
            this.rdoWeekly.Name = "rdoWeekly";
            this.rdoWeekly.CheckedChanged += new System.EventHandler(this.FrequencyChecked);
            //
            // rdoDaily
            //
            resources.ApplyResources(this.rdoDaily, "rdoDaily");
            this.rdoDaily.Checked = true;
            this.rdoDaily.Name = "rdoDaily";
            this.rdoDaily.TabStop = true;
            this.rdoDaily.CheckedChanged += new System.EventHandler(this.FrequencyChecked);
            //
            // rdoHourly
            //
            resources.ApplyResources(this.rdoHourly, "rdoHourly");
            this.rdoHourly.Name = "rdoHourly";
            this.rdoHourly.CheckedChanged += new System.EventHandler(this.FrequencyChecked);
            //
            // ValsafenSheduleEdit
            //
            this.Controls.Add(this.grpTiming);
            this.Controls.Add(this.grpFrequency);
            this.Name = "ValsafenSheduleEdit";
            resources.ApplyResources(this, "$this");
            this.SizeChanged += new System.EventHandler(this.SheduleEdit_SizeChanged);
            this.Controls.SetChildIndex(this.grpFrequency, 0);
            this.Controls.SetChildIndex(this.grpTiming, 0);
            this.Controls.SetChildIndex(this.pnlHourly, 0);
            this.Controls.SetChildIndex(this.pnlWeekly, 0);
            this.Controls.SetChildIndex(this.pnlDaily, 0);
            this.Controls.SetChildIndex(this.pnlMonthly, 0);
            this.pnlMonthly.ResumeLayout(false);
            this.pnlDaily.ResumeLayout(false);
            this.pnlWeekly.ResumeLayout(false);
            this.pnlHourly.ResumeLayout(false);
            this.grpFrequency.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        }

        
}
