/*
 * Delegate for page-control change notifications carrying WizardPageControlChangedEventArgs.
 */
namespace DorbeVex.Client.Library.Wizards.Old.Local
{
    public delegate void WizardPageControlChangedHandler(object LocalBackupContainer, WizardPageControlChangedEventArgs ctrl);
}
