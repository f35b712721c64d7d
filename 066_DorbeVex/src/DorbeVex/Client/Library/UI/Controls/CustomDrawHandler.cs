/*
 * Handler signature for custom-draw events that carry CustomDrawEventArgs.
 */
using CalnoNo.TreeView.EditingListView;

namespace DorbeVex.Client.Library.UI.Controls
{
    public delegate void CustomDrawHandler(object sender, CustomDrawEventArgs e);
}
