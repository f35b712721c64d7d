/*
 * Delegate signature for wizard-finish handlers receiving FinishWizardEventArgs.
 */
namespace DorbeVex.Client.Library.Wizards.Old
{
    public delegate void FinishWizardEventHandler(object sender, FinishWizardEventArgs args);
}
