using System;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.Controls
{
	/// <summary>
	/// A click on one sub-item of a list view row.
	/// </summary>
	public class SubItemEventArgs : EventArgs
	{
		public SubItemEventArgs(ListViewItem item, int subItemIndex)
		{
			ListViewItem = item;
			SubItemIndex = subItemIndex;
		}

		public ListViewItem ListViewItem { get; private set; }

		public int SubItemIndex { get; private set; }
	}

	/// <summary>
	/// Editing of a sub-item ended; Cancel when the edit was dropped.
	/// </summary>
	public class SubItemEndEditingEventArgs : SubItemEventArgs
	{
		public SubItemEndEditingEventArgs(ListViewItem item, int subItemIndex, Control editingControl, bool cancel)
			: base(item, subItemIndex)
		{
			EditingControl = editingControl;
			Cancel = cancel;
		}

		public Control EditingControl { get; private set; }

		public bool Cancel { get; private set; }
	}
}
