/*
 * Delegate signature for handlers that take a sender and FinishWizardEventArgs.
 */
namespace DorbeVex.Client.Library.UI.OldWizards
{
	public delegate void FinishWizardEventHandler(object sender, FinishWizardEventArgs args);
}
