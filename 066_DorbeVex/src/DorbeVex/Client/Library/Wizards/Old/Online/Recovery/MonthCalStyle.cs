using System;

namespace DorbeVex.Client.Library.UI.OldWizards.Online.Recovery
{
	/// <summary>
	/// Month calendar control styles (MCS_*) that ExtendedDateTimePicker reads and sets on its drop-down calendar.
	/// </summary>
	[Flags]
	public enum MonthCalStyle
	{
		MCS_DAYSTATE = 0x0001
	}
}
