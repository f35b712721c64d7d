/*
 * Delegate signature for change-button handlers receiving ChangeButtonEventArgs.
 */
namespace DorbeVex.Client.Library.Wizards.Old
{
    public delegate void ChangeButtonEventHandler(object sender, ChangeButtonEventArgs e);
}
