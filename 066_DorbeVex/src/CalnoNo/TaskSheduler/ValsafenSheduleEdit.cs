/*
 * Windows Forms editor that picks an hourly, daily, weekly or monthly schedule with four radio
 * buttons and arranges the base class's four timing panels inside a timing group box. Resize
 * handlers split the width between the two group boxes and place the buttons and panels. Checking
 * a button re-runs that layout and then calls the base FrequencyChecked. ScheduleFrequency
 * converts between the checked button and a Frequency value.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using VALSAFEN.Integration.Scheduler2;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.Client.Library.UI.Controls;

namespace CalnoNo.TaskSheduler
{
	public class ValsafenSheduleEdit : SimpleSheduleEdit
	{
		private Container components;
		private const int GAP = 8;

		#region UI Elements 
		private TransparentGroupBox grpTiming;
		private TransparentGroupBox grpFrequency;
		private RadioButton rdoMonthly;
		private RadioButton rdoWeekly;
		private RadioButton rdoDaily;
		private RadioButton rdoHourly;
		#endregion
		/// <summary>
		/// Initialize
		/// </summary>
		public ValsafenSheduleEdit()
		{
			InitializeComponent();			
			// This must follow InitializeComponent, which creates grpTiming; clearing it leaves
			// only the four panels in the box.
			grpTiming.Controls.Clear();
			grpTiming.Controls.Add(pnlHourly);
			grpTiming.Controls.Add(pnlDaily);
			grpTiming.Controls.Add(pnlWeekly);
			grpTiming.Controls.Add(pnlMonthly);
		}
		public override void SetTransparent()
		{
			base.SetTransparent();
			grpTiming.SetTransparent();
			grpFrequency.SetTransparent();

		}

		#region UI Events

		private void gboFrequency_SizeChanged(object sender, EventArgs e)
		{
		
			Control[] rdoOptions = {rdoHourly, rdoDaily, rdoWeekly, rdoMonthly};
			int topPadding = 72;
			// Height left after 72 pixels of top padding and a 10-pixel margin, split into four
			// bands: a height of 162 gives (162-72-10)/4 = 20.
			int height = (grpFrequency.Height-topPadding-10)/4;
		
			for (int i=0; i<rdoOptions.Length;i++)
			{
				Control ctrl = rdoOptions[i];
				// Buttons start half a band below a 10-pixel top and step by 18 pixels plus one
				// band, so with bands of 20 the tops are 20, 58, 96 and 134.
				ctrl.Top = 10 + height/2 + i*(18+height);
			}		
		}
		private void grpTiming_Resize(object sender, EventArgs e)
		{
			pnlHourly.Location = new Point(3, grpTiming.Height/2 - pnlDaily.Height/2);
			
			// The daily panel is centred for daily and moved to the upper third for weekly or
			// monthly; when hourly is checked it keeps its current location.
			if (rdoDaily.Checked)
			{
				pnlDaily.Location = new Point(3, grpTiming.Height/2 - pnlDaily.Height/2);
			}
			else if (rdoWeekly.Checked || rdoMonthly.Checked)
			{
				pnlDaily.Location = new Point(3, grpTiming.Height/3 - pnlDaily.Height/2);
			}
			pnlMonthly.Location = new Point(3, 2*grpTiming.Height/3 - pnlMonthly.Height/2);			
			pnlWeekly.Location = new Point(3, 2*grpTiming.Height/3 - pnlWeekly.Height/2);			
		}
		private void SheduleEdit_SizeChanged(object sender, EventArgs e)
		{
			// Frequency takes 30% of the width and timing the rest after an 8-pixel gap: at width
			// 500 that is 150 and 342.
			grpFrequency.Width = (int)(0.3 * Width);       
			grpTiming.Location = new Point(grpFrequency.Right + GAP, grpTiming.Location.Y);			
			grpTiming.Width = Width - GAP - grpFrequency.Width;
		}
		private void FrequencyChecked(object sender, EventArgs e)
		{
			// The layout is refreshed before the unchecked test, so it runs on both the unchecked
			// and the checked event.
			grpTiming_Resize(sender, e);
			RadioButton rd = (RadioButton ) sender;
			if (!rd.Checked)
			{
				// Ignore Unchecked events
				return;
			}
		
			FrequencyChecked();			
		}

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
				// Reached when no radio button is checked.
				throw new NotSupportedException("Not selected scheduler time");
			}
			set 		
			{
				switch (value)
				{
					case Frequency.Hourly:
						rdoHourly.Checked = true;
						break;
					case Frequency.Daily:
						rdoDaily.Checked = true;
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
		#endregion
		#region Component Designer generated code
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ValsafenSheduleEdit));
			this.grpTiming = new TransparentGroupBox();
			this.grpFrequency = new TransparentGroupBox();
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
			this.grpTiming.Name = "grpTiming";
			this.grpTiming.TabStop = false;
			this.grpTiming.Resize += new System.EventHandler(this.grpTiming_Resize);
			// 
			// grpFrequency
			// 
			resources.ApplyResources(this.grpFrequency, "grpFrequency");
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
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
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
			this.grpFrequency.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}
	}
}
