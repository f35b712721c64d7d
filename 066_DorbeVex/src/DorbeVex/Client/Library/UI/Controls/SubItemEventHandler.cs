/*
 * Handler signature carrying SubItemEventArgs for sub-item events.
 */
namespace DorbeVex.Client.Library.UI.Controls;

public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);
