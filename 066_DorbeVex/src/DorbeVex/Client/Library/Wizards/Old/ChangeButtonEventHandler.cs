/*
 * Delegate signature for handlers that take a sender and ChangeButtonEventArgs.
 */
namespace DorbeVex.Client.Library.UI.OldWizards
{
    public delegate void ChangeButtonEventHandler(object sender, ChangeButtonEventArgs e);
}
