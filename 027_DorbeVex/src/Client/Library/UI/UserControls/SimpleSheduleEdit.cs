/*
 * A WinForms control that edits a schedule as an hourly, daily, weekly or monthly task time. Its
 * four panels hold the inputs for each frequency. Daily, weekly and monthly all read the single
 * time picker held in the daily panel. The Value getter builds a schedule object from the controls
 * for the current ScheduleFrequency. The Value setter works the other way, pushing an object back
 * into the controls. Every input's change event ends in OnValueChanged. FrequencyChecked shows the
 * panels that match the current frequency.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Threading;
using System.Globalization;

using DorbeVex.Client.Library.TaskSheduler;
using DorbeVex.Integration.Scheduler;
using DorbeVex.Common.Scheduler;

#endregion

namespace DorbeVex.Client.Library.UI.UserControls
{
	public class SimpleSheduleEdit : BaseSheduleEdit
	{
		protected System.Windows.Forms.Panel pnlMonthly;
		protected System.Windows.Forms.ComboBox cmbMonthly;
		private System.Windows.Forms.Label lblMonthly;
		protected System.Windows.Forms.Panel pnlDaily;
		/// <summary>
		/// Shared by daily, weekly and monthly schedules, so its panel stays visible for all three.
		/// </summary>
		protected System.Windows.Forms.DateTimePicker dtpTime;
		private System.Windows.Forms.Label lblDaily;
		protected System.Windows.Forms.Panel pnlWeekly;
		protected System.Windows.Forms.ComboBox cmbWeekly;
		private System.Windows.Forms.Label lblWeekly;
		protected System.Windows.Forms.Panel pnlHourly;
		private System.Windows.Forms.Label lblHours;
		private System.Windows.Forms.Label lblHourly;
		protected System.Windows.Forms.ComboBox cmbEveryHrs;
		private System.ComponentModel.Container components = null;

		public SimpleSheduleEdit()
		{
			InitializeComponent();

			dtpTime.Value = DateTime.Now;
			cmbEveryHrs.SelectedIndex = 0;
			cmbMonthly.SelectedIndex = 0;
			cmbMonthly.SelectedIndex = 0;

			System.Globalization.DateTimeFormatInfo formatInfo =
				Thread.CurrentThread.CurrentUICulture.DateTimeFormat;
			cmbWeekly.Items.Clear();
			// DayNames comes from the current UI culture, so item order follows DayNames, and
			// GetValue turns an index into a day number by adding 1.
			foreach (string day in formatInfo.DayNames)
				cmbWeekly.Items.Add(day);

			cmbWeekly.SelectedIndex = 0;
		}

		/// <summary>
		/// The base version always reports Hourly and ignores writes; Value and FrequencyChecked
		/// read it, so an override decides which schedule kind is built and shown.
		/// </summary>
		protected virtual Frequency ScheduleFrequency
		{
			get
			{
				return Frequency.Hourly;
			}
			set
			{
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public override TaskTimeBase Value
		{
			get
			{
				return GetValue(ScheduleFrequency);
			}
			set
			{
				// Frequency is set before the controls are filled; each later SelectedIndex or
				// picker assignment fires DayTimeChanged and so OnValueChanged.
				ScheduleFrequency = value.TaskFrequency;
				switch (value.TaskFrequency)
				{
					case Frequency.Hourly:
						TaskTimeHourly tth = (TaskTimeHourly)value;
						// Combo indexes are one less than the stored number, e.g. HourInterval 3
						// selects index 2; GetValue adds the 1 back.
						cmbEveryHrs.SelectedIndex = tth.HourInterval - 1;
						break;
					case Frequency.Daily:
						TaskTimeDaily ttd = (TaskTimeDaily)value;
						// Only once-a-day schedules fit this editor; any other interval throws.
						if (ttd.DaysInterval != 1)
							throw new NotSupportedException();
							
						dtpTime.Value = ttd.StartTime;
						break;
					case Frequency.Weekly:
						TaskTimeWeekly ttw = (TaskTimeWeekly)value;
						// The combo can hold just one day, so any WeekDays value other than a
						// single listed day throws.
						switch (ttw.WeekDays)
						{
							case DaysOfTheWeek.Monday:
							case DaysOfTheWeek.Wednesday:
							case DaysOfTheWeek.Tuesday:
							case DaysOfTheWeek.Thursday:
							case DaysOfTheWeek.Friday:
							case DaysOfTheWeek.Saturday:
							case DaysOfTheWeek.Sunday:
								break;
							default:
								throw new NotSupportedException();
						}

						dtpTime.Value = ttw.StartTime;
						cmbWeekly.SelectedIndex = (int)TaskTimeWeekly.GetOneDayNumber(ttw.WeekDays) - 1;
						break;
					case Frequency.Monthly:
						TaskTimeMonthly ttm = (TaskTimeMonthly)value;
						// DayOfMonth 15 selects index 14.
						cmbMonthly.SelectedIndex = ttm.DayOfMonth - 1;
						dtpTime.Value = ttm.StartTime;
						break;
					default:
						throw new NotSupportedException();
				}
			}
		}

		/// <summary>
		/// The new colour is copied to every label and input as well as the control itself.
		/// </summary>
		public override Color ForeColor
		{
			get	{ return base.ForeColor;}
			set	
			{
				base.ForeColor = value;
				lblDaily.ForeColor = value;
				lblHourly.ForeColor = value;
				lblHours.ForeColor = value;
				lblMonthly.ForeColor = value;
				lblWeekly.ForeColor = value;
				cmbEveryHrs.ForeColor = value;
				cmbMonthly.ForeColor = value;
				cmbWeekly.ForeColor = value;
				dtpTime.ForeColor = value;
			}
		}

		private TaskTimeBase GetValue(Frequency frequency)
		{
			string timeFormat = @"hh:mm:ss";
			switch (frequency)
			{
				case Frequency.Hourly:
					return new TaskTimeHourly(cmbEveryHrs.SelectedIndex + 1);
				case Frequency.Daily:
					// Daily, weekly and monthly all take their time from the same picker.
					return new TaskTimeDaily(dtpTime.Value, timeFormat);
				case Frequency.Weekly:
					return new TaskTimeWeekly(dtpTime.Value, cmbWeekly.SelectedIndex + 1);
				case Frequency.Monthly:
					return new TaskTimeMonthly(dtpTime.Value, cmbMonthly.SelectedIndex + 1);
			}
			throw new System.NotSupportedException();
		}

		private void DayTimeChanged(object sender, System.EventArgs e)
		{
			OnValueChanged();
		}

		protected void FrequencyChecked()
		{
			switch (ScheduleFrequency)
			{
				case Frequency.Hourly:
					pnlHourly.Visible = true;
					pnlDaily.Visible = false;
					pnlWeekly.Visible = false;
					pnlMonthly.Visible = false;
					break;
				case Frequency.Daily:
					pnlDaily.Visible = true;
					pnlHourly.Visible = false;
					pnlWeekly.Visible = false;
					pnlMonthly.Visible = false;
					break;
				case Frequency.Weekly:
					pnlWeekly.Visible = true;
					// Weekly and monthly also need the time picker, so the daily panel stays shown
					// for them.
					pnlDaily.Visible = true;
					pnlHourly.Visible = false;
					pnlMonthly.Visible = false;
					break;
				case Frequency.Monthly:
					pnlMonthly.Visible = true;
					pnlDaily.Visible = true;
					pnlHourly.Visible = false;
					pnlWeekly.Visible = false;
					break;
				default:
					throw new System.NotSupportedException();
			}
			// Value depends on the frequency, so listeners are told after the panels are switched.
			OnValueChanged();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleSheduleEdit));
            this.pnlMonthly = new System.Windows.Forms.Panel();
            this.cmbMonthly = new System.Windows.Forms.ComboBox();
            this.lblMonthly = new System.Windows.Forms.Label();
            this.pnlDaily = new System.Windows.Forms.Panel();
            this.dtpTime = new System.Windows.Forms.DateTimePicker();
            this.lblDaily = new System.Windows.Forms.Label();
            this.pnlWeekly = new System.Windows.Forms.Panel();
            this.cmbWeekly = new System.Windows.Forms.ComboBox();
            this.lblWeekly = new System.Windows.Forms.Label();
            this.pnlHourly = new System.Windows.Forms.Panel();
            this.lblHours = new System.Windows.Forms.Label();
            this.lblHourly = new System.Windows.Forms.Label();
            this.cmbEveryHrs = new System.Windows.Forms.ComboBox();
            this.pnlMonthly.SuspendLayout();
            this.pnlDaily.SuspendLayout();
            this.pnlWeekly.SuspendLayout();
            this.pnlHourly.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMonthly
            // 
            resources.ApplyResources(this.pnlMonthly, "pnlMonthly");
            this.pnlMonthly.Controls.Add(this.cmbMonthly);
            this.pnlMonthly.Controls.Add(this.lblMonthly);
            this.pnlMonthly.Name = "pnlMonthly";
            // 
            // cmbMonthly
            // 
            this.cmbMonthly.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbMonthly, "cmbMonthly");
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
            resources.GetString("cmbMonthly.Items30")});
            this.cmbMonthly.Name = "cmbMonthly";
            this.cmbMonthly.SelectedIndexChanged += new System.EventHandler(this.DayTimeChanged);
            // 
            // lblMonthly
            // 
            resources.ApplyResources(this.lblMonthly, "lblMonthly");
            this.lblMonthly.Name = "lblMonthly";
            // 
            // pnlDaily
            // 
            resources.ApplyResources(this.pnlDaily, "pnlDaily");
            this.pnlDaily.Controls.Add(this.dtpTime);
            this.pnlDaily.Controls.Add(this.lblDaily);
            this.pnlDaily.Name = "pnlDaily";
            // 
            // dtpTime
            // 
            resources.ApplyResources(this.dtpTime, "dtpTime");
            this.dtpTime.CustomFormat = "hh:mm tt";
            this.dtpTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpTime.Name = "dtpTime";
            this.dtpTime.ShowUpDown = true;
            this.dtpTime.Value = new System.DateTime(2007, 2, 16, 16, 6, 33, 878);
            this.dtpTime.ValueChanged += new System.EventHandler(this.DayTimeChanged);
            // 
            // lblDaily
            // 
            resources.ApplyResources(this.lblDaily, "lblDaily");
            this.lblDaily.Name = "lblDaily";
            // 
            // pnlWeekly
            // 
            resources.ApplyResources(this.pnlWeekly, "pnlWeekly");
            this.pnlWeekly.Controls.Add(this.cmbWeekly);
            this.pnlWeekly.Controls.Add(this.lblWeekly);
            this.pnlWeekly.Name = "pnlWeekly";
            // 
            // cmbWeekly
            // 
            this.cmbWeekly.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbWeekly, "cmbWeekly");
            this.cmbWeekly.Name = "cmbWeekly";
            this.cmbWeekly.SelectedIndexChanged += new System.EventHandler(this.DayTimeChanged);
            // 
            // lblWeekly
            // 
            resources.ApplyResources(this.lblWeekly, "lblWeekly");
            this.lblWeekly.Name = "lblWeekly";
            // 
            // pnlHourly
            // 
            resources.ApplyResources(this.pnlHourly, "pnlHourly");
            this.pnlHourly.Controls.Add(this.lblHours);
            this.pnlHourly.Controls.Add(this.lblHourly);
            this.pnlHourly.Controls.Add(this.cmbEveryHrs);
            this.pnlHourly.Name = "pnlHourly";
            // 
            // lblHours
            // 
            resources.ApplyResources(this.lblHours, "lblHours");
            this.lblHours.Name = "lblHours";
            // 
            // lblHourly
            // 
            resources.ApplyResources(this.lblHourly, "lblHourly");
            this.lblHourly.Name = "lblHourly";
            // 
            // cmbEveryHrs
            // 
            this.cmbEveryHrs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cmbEveryHrs, "cmbEveryHrs");
            this.cmbEveryHrs.Items.AddRange(new object[] {
            resources.GetString("cmbEveryHrs.Items"),
            resources.GetString("cmbEveryHrs.Items1"),
            resources.GetString("cmbEveryHrs.Items2"),
            resources.GetString("cmbEveryHrs.Items3"),
            resources.GetString("cmbEveryHrs.Items4"),
            resources.GetString("cmbEveryHrs.Items5"),
            resources.GetString("cmbEveryHrs.Items6"),
            resources.GetString("cmbEveryHrs.Items7"),
            resources.GetString("cmbEveryHrs.Items8"),
            resources.GetString("cmbEveryHrs.Items9"),
            resources.GetString("cmbEveryHrs.Items10"),
            resources.GetString("cmbEveryHrs.Items11")});
            this.cmbEveryHrs.Name = "cmbEveryHrs";
            this.cmbEveryHrs.SelectedIndexChanged += new System.EventHandler(this.DayTimeChanged);
            // 
            // BaseSheduleEdit
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pnlMonthly);
            this.Controls.Add(this.pnlDaily);
            this.Controls.Add(this.pnlWeekly);
            this.Controls.Add(this.pnlHourly);
            this.Name = "BaseSheduleEdit";
            this.pnlMonthly.ResumeLayout(false);
            this.pnlDaily.ResumeLayout(false);
            this.pnlWeekly.ResumeLayout(false);
            this.pnlHourly.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	
		/// <summary>
		/// Releases the components container when it was created, then lets the base class dispose.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
