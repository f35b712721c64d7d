/*
 * A WinForms editor for a schedule that runs hourly, daily, weekly or monthly. It shows the panel
 * for the current frequency and converts between control state and a TaskTimeBase. The Value
 * getter builds a task time from the combo indices and the time picker, using ScheduleFrequency.
 * The setter assigns the frequency first, then loads the controls, and throws
 * NotSupportedException for shapes the controls cannot hold. Every editor's change event goes
 * through DayTimeChanged into OnValueChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

using Microsoft.Win32.TaskScheduler;
using VALSAFEN.Integration.Scheduler2;
using VALSAFEN.Integration.Scheduler2.TaskTimes;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Common;

namespace CalnoNo.TaskSheduler
{
	public class SimpleSheduleEdit : BaseSheduleEdit
	{
		#region Interop
		const int LOCALE_STIMEFORMAT = 0x00001003; // time format string
		const int LOCALE_SYSTEM_DEFAULT = 0x0400;
		/// <summary>
		/// Buffer size in characters for GetLocaleInfoA; the StringBuilder in the constructor is
		/// sized to match.
		/// </summary>
		const int MAX_SYMBOL_LENGTH = 80;
		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern int GetLocaleInfoA(
			int Locale,
			int LCType,
			StringBuilder lpLCData,
			int cchData
			);
		#endregion Interop

		#region Controls

		protected Panel pnlMonthly;
		protected SilentComboBox cmbMonthly;
		private Label lblMonthly;
		protected Panel pnlDaily;
		protected DateTimePicker dtpTime;
		private Label lblDaily;
		protected Panel pnlWeekly;
		protected SilentComboBox cmbWeekly;
		private Label lblWeekly;
		protected Panel pnlHourly;
		private Label lblHours;
		private Label lblHourly;
		protected SilentComboBox cmbEveryHrs;

		#endregion Controls

		#region Construction

		public SimpleSheduleEdit()
		{
			InitializeComponent();

			// The picker uses the system default locale's time format, not the application
			// culture; Format is set to Custom in InitializeComponent, so CustomFormat takes
			// effect.
			StringBuilder sbTimeFormat=new StringBuilder(MAX_SYMBOL_LENGTH);
			GetLocaleInfoA(LOCALE_SYSTEM_DEFAULT, LOCALE_STIMEFORMAT, sbTimeFormat, MAX_SYMBOL_LENGTH);
			dtpTime.CustomFormat=sbTimeFormat.ToString();

			// Passes a window from 23:00 today to 05:00 tomorrow to GetRandomTime for the initial
			// time, replacing the designer value.
			DateTime startTime=DateTime.Today.AddHours(23);
			DateTime finishTime=DateTime.Today.AddDays(1).AddHours(5);
			dtpTime.Value=DorbeVex.Common.Services.GetRandomTime(startTime, finishTime);

			// Index 0 means an interval of 1, because GetValue adds 1 to the index.
			cmbEveryHrs.SelectedIndex=0;
			cmbMonthly.SelectedIndex=0;
			cmbMonthly.SelectedIndex=0;

			// DateTimeFormatInfo.DayNames starts with Sunday, so combo index 0 is Sunday and
			// GetValue passes 1 for it.
			DateTimeFormatInfo dtf=DesignerDetector.IsComponentInDesignMode(this)?
				Thread.CurrentThread.CurrentUICulture.DateTimeFormat:
				DorbeVex.Common.Settings.Application.GetSpecificCulture().DateTimeFormat;
			cmbWeekly.Items.Clear();
			foreach(string s in dtf.DayNames)
			{
				cmbWeekly.Items.Add(s);
			}
			cmbWeekly.SelectedIndex=0;
		}

		#endregion Construction

		/// <summary>
		/// Maps each zero-based combo index to a one-based number. For example, cmbEveryHrs index 2
		/// becomes every 3 hours and cmbMonthly index 14 becomes day 15. Weekly and monthly also
		/// take the time of day from dtpTime.
		/// </summary>
		TaskTimeBase GetValue(Frequency frequency)
		{
			string timeFormat=DesignerDetector.IsComponentInDesignMode(this)?
				"hh:mm:ss":
				DorbeVex.Common.Settings.Formatting.TimeFormat;
			switch(frequency)
			{
				case Frequency.Hourly:
					return new TaskTimeHourly(cmbEveryHrs.SelectedIndex+1);
				
				case Frequency.Daily:
					return new TaskTimeDaily(dtpTime.Value, timeFormat);
				
				case Frequency.Weekly:
					return new TaskTimeWeekly(dtpTime.Value, cmbWeekly.SelectedIndex+1);

				case Frequency.Monthly:
					return new TaskTimeMonthly(dtpTime.Value, cmbMonthly.SelectedIndex+1);

				default:
					throw new NotSupportedException();
			}
		}


		/// <summary>
		/// Shared handler for the change events of all four editors.
		/// </summary>
		private void DayTimeChanged(object sender, System.EventArgs e)
		{
			OnValueChanged();
		}


		/// <summary>
		/// Weekly and Monthly also show the daily panel because they need dtpTime's time of day. It
		/// raises OnValueChanged because Value depends on the frequency.
		/// </summary>
		protected void FrequencyChecked()
		{
			switch(ScheduleFrequency)
			{
				case Frequency.Hourly:
					pnlHourly.Visible=true;
					pnlDaily.Visible=false;
					pnlWeekly.Visible=false;
					pnlMonthly.Visible=false;
					break;
			
				case Frequency.Daily:
					pnlDaily.Visible=true;
					pnlHourly.Visible=false;
					pnlWeekly.Visible=false;
					pnlMonthly.Visible=false;
					break;
			
				case Frequency.Weekly:
					pnlWeekly.Visible=true;				
					pnlDaily.Visible=true;
					pnlHourly.Visible=false;
					pnlMonthly.Visible=false;
					break;

				case Frequency.Monthly:
					pnlMonthly.Visible=true;				
					pnlDaily.Visible=true;
					pnlHourly.Visible=false;
					pnlWeekly.Visible=false;
					break;
				
				default:
					throw new NotSupportedException();
			}

			OnValueChanged();
		}

		/// <summary>
		/// Virtual property: here it always reports Hourly and ignores assignments, so only a
		/// derived class can make another frequency take effect.
		/// </summary>
		protected virtual Frequency ScheduleFrequency
		{
			get{return Frequency.Hourly;}
			set{}
		}

		public override TaskTimeBase Value
		{
			get
			{
				return GetValue(ScheduleFrequency);
			}
			set
			{
				ScheduleFrequency=value.TaskFrequency;

				switch (value.TaskFrequency)
				{
					case Frequency.Hourly:
						TaskTimeHourly tth=(TaskTimeHourly)value;
						// Inverse of GetValue: an interval of N selects index N-1, so with 12
						// items only intervals 1 to 12 fit.
						cmbEveryHrs.SelectedIndex=tth.HourInterval-1;
						break;
					
					case Frequency.Daily:
						TaskTimeDaily ttd=(TaskTimeDaily)value;
						// The daily panel has no interval field, so only every-day schedules can
						// be shown.
						if(ttd.DaysInterval != 1)
						{
							throw new NotSupportedException();
						}
						dtpTime.Value=ttd.StartTime;
						break;
					
					case Frequency.Weekly:
						TaskTimeWeekly ttw=(TaskTimeWeekly)value;
						// Only a single weekday is accepted; a combination of days throws.
						switch(ttw.WeekDays)
						{
							case DaysOfTheWeek.Sunday:
							case DaysOfTheWeek.Monday:
							case DaysOfTheWeek.Tuesday:
							case DaysOfTheWeek.Wednesday:
							case DaysOfTheWeek.Thursday:
							case DaysOfTheWeek.Friday:
							case DaysOfTheWeek.Saturday:
								break;
							default:
								throw new NotSupportedException();
						}
						dtpTime.Value=ttw.StartTime;
						// Converts the one-based day number to the zero-based combo index,
						// mirroring GetValue.
						cmbWeekly.SelectedIndex=TaskTimeWeekly.GetOneDayNumber(ttw.WeekDays)-1;
						break;

					case Frequency.Monthly:
						TaskTimeMonthly ttm=(TaskTimeMonthly)value;
						// Day N selects index N-1 of the 31 items.
						cmbMonthly.SelectedIndex=ttm.DayOfMonth-1;
						dtpTime.Value=ttm.StartTime;
						break;
					
					default:
						throw new NotSupportedException();
				}
			}
		}

		#region Forecolor
		/// <summary>
		/// This property is overriden to flow Forecolor of the control to all child components
		/// </summary>
		public override System.Drawing.Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				base.ForeColor = value;
				lblDaily.ForeColor=value;
				lblHourly.ForeColor=value;
				lblHours.ForeColor=value;
				lblMonthly.ForeColor=value;
				lblWeekly.ForeColor=value;
				cmbEveryHrs.ForeColor=value;
				cmbMonthly.ForeColor=value;
				cmbWeekly.ForeColor=value;
				dtpTime.ForeColor=value;
			}
		}
		#endregion
		#region Designer support code
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The layout and the item texts of cmbMonthly and cmbEveryHrs come from resources.
		/// cmbWeekly gets no items here and is filled in the constructor.
		/// </summary>
		private void InitializeComponent() 
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleSheduleEdit));
            this.pnlMonthly = new System.Windows.Forms.Panel();
            this.cmbMonthly = new SilentComboBox();
            this.lblMonthly = new System.Windows.Forms.Label();
            this.pnlDaily = new System.Windows.Forms.Panel();
            this.dtpTime = new System.Windows.Forms.DateTimePicker();
            this.lblDaily = new System.Windows.Forms.Label();
            this.pnlWeekly = new System.Windows.Forms.Panel();
            this.cmbWeekly = new SilentComboBox();
            this.lblWeekly = new System.Windows.Forms.Label();
            this.pnlHourly = new System.Windows.Forms.Panel();
            this.lblHours = new System.Windows.Forms.Label();
            this.lblHourly = new System.Windows.Forms.Label();
            this.cmbEveryHrs = new SilentComboBox();
            this.pnlMonthly.SuspendLayout();
            this.pnlDaily.SuspendLayout();
            this.pnlWeekly.SuspendLayout();
            this.pnlHourly.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMonthly
            // 
            this.pnlMonthly.Controls.Add(this.cmbMonthly);
            this.pnlMonthly.Controls.Add(this.lblMonthly);
            resources.ApplyResources(this.pnlMonthly, "pnlMonthly");
            this.pnlMonthly.Name = "pnlMonthly";
            // 
            // cmbMonthly
            // 
            resources.ApplyResources(this.cmbMonthly, "cmbMonthly");
            this.cmbMonthly.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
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
            this.pnlDaily.Controls.Add(this.dtpTime);
            this.pnlDaily.Controls.Add(this.lblDaily);
            resources.ApplyResources(this.pnlDaily, "pnlDaily");
            this.pnlDaily.Name = "pnlDaily";
            // 
            // dtpTime
            // 
            resources.ApplyResources(this.dtpTime, "dtpTime");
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
            this.pnlWeekly.Controls.Add(this.cmbWeekly);
            this.pnlWeekly.Controls.Add(this.lblWeekly);
            resources.ApplyResources(this.pnlWeekly, "pnlWeekly");
            this.pnlWeekly.Name = "pnlWeekly";
            // 
            // cmbWeekly
            // 
            resources.ApplyResources(this.cmbWeekly, "cmbWeekly");
            this.cmbWeekly.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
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
            this.pnlHourly.Controls.Add(this.lblHours);
            this.pnlHourly.Controls.Add(this.lblHourly);
            this.pnlHourly.Controls.Add(this.cmbEveryHrs);
            resources.ApplyResources(this.pnlHourly, "pnlHourly");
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
            resources.ApplyResources(this.cmbEveryHrs, "cmbEveryHrs");
            this.cmbEveryHrs.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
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
            // SimpleSheduleEdit
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pnlMonthly);
            this.Controls.Add(this.pnlDaily);
            this.Controls.Add(this.pnlWeekly);
            this.Controls.Add(this.pnlHourly);
            this.Name = "SimpleSheduleEdit";
            resources.ApplyResources(this, "$this");
            this.pnlMonthly.ResumeLayout(false);
            this.pnlMonthly.PerformLayout();
            this.pnlDaily.ResumeLayout(false);
            this.pnlDaily.PerformLayout();
            this.pnlWeekly.ResumeLayout(false);
            this.pnlWeekly.PerformLayout();
            this.pnlHourly.ResumeLayout(false);
            this.pnlHourly.PerformLayout();
            this.ResumeLayout(false);
		}

		/// <summary>
		/// Disposes the components container only when disposing and it exists.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion Designer support code
	}
}
