using System;
using System.Drawing;
using System.Windows.Forms;

using VALSAFEN.Integration.Scheduler2.TaskTimes;

namespace CalnoNo.TaskSheduler
{
	/// <summary>
	/// Base of the schedule edit controls: the schedule they show and edit (Value), a change
	/// notice, and the transparent look the wizard pages ask for. Not in the first commit: the
	/// members SimpleSheduleEdit, SheduleEdit and ScheduleFactory use.
	/// </summary>
	public abstract class BaseSheduleEdit : UserControl
	{
		public event EventHandler ValueChanged;

		public abstract TaskTimeBase Value { get; set; }

		protected void OnValueChanged()
		{
			EventHandler handler = ValueChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		public virtual void SetTransparent()
		{
			BackColor = Color.Transparent;
		}
	}
}
