using System;
using System.Windows.Forms;

using DorbeVex.Client.Library.TaskSheduler;

namespace DorbeVex.Client.Library.UI.UserControls
{
	/// <summary>
	/// Base of the schedule editors: the schedule the user picked, as a task time, and a
	/// notice when the user changes it.
	/// </summary>
	public abstract class BaseSheduleEdit : UserControl
	{
		public abstract TaskTimeBase Value { get; set; }

		public event EventHandler ValueChanged;

		protected void OnValueChanged()
		{
			ValueChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
