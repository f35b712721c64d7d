/*
 * Handler signature carrying SubItemEndEditingEventArgs when editing a sub-item ends.
 */
namespace DorbeVex.Client.Library.UI.Controls;

public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);
