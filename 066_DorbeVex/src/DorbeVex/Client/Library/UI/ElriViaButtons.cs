/*
 * The first six values match WinForms MessageBoxButtons, and RetryIgnore at 6 has no match there.
 */
namespace DorbeVex.Client.Library.UI;

public enum ElriViaButtons
{
	OK,
	OKCancel,
	AbortRetryIgnore,
	YesNoCancel,
	YesNo,
	RetryCancel,
	RetryIgnore
}
