/*
 * Modes for suspending view redraws. NoSuspend is 0, so it is the default value.
 */
namespace DorbeVex.Client.Library.MVP.Views;

public enum RedrawSuspendMode
{
	NoSuspend,
	SuspendOnChange,
	SuspendAlways,
	UseWindowsLowLevelRedrawSuspend
}
