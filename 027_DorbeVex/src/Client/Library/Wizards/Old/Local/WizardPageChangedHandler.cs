/*
 * Delegate for page-change notifications carrying WizardPageChangedEventArgs.
 */
namespace DorbeVex.Client.Library.Wizards.Old.Local
{
    public delegate void WizardPageChangedHandler(object LocalBackupContainer, WizardPageChangedEventArgs PageChangedInfo);
}
