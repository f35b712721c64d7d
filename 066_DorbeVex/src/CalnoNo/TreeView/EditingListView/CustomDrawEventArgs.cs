using System.Drawing;
using System.Windows.Forms;

namespace CalnoNo.TreeView.EditingListView
{
	/// <summary>
	/// Carries one cell's paint request to CustomDraw handlers. Everything is fixed at
	/// construction, and only Cancel is writable.
	/// </summary>
	public class CustomDrawEventArgs
	{
		private Graphics g;
		private Rectangle rect;
		private ListViewItem item;
		private int subItem;
		/// <summary>
		/// Starts false. The handler in DirsAndFilesProtect sets it for every cell it does not
		/// paint itself.
		/// </summary>
		private bool cancel;

		public CustomDrawEventArgs(Graphics g, Rectangle rect, ListViewItem item, int subItem)
		{
			this.g = g;
			this.rect = rect;
			this.item = item;
			this.subItem = subItem;
		}

		/// <summary>
		/// Graphics instance.
		/// </summary>
		public Graphics Graphics
		{
			get
			{
				return g;
			}
		}

		/// <summary>
		/// Rectangle instance.
		/// </summary>
		public Rectangle Rect
		{
			get
			{
				return rect;
			}
		}

		/// <summary>
		/// Item instance.
		/// </summary>
		public ListViewItem Item
		{
			get
			{
				return item;
			}
		}

		/// <summary>
		/// Item sub index.
		/// </summary>
		public int SubItem
		{
			get
			{
				return subItem;
			}
		}

		/// <summary>
		/// Cancel default drawing.
		/// </summary>
		public bool Cancel
		{
			get
			{
				return cancel;
			}
			set
			{
				cancel = value;
			}
		}
	}
}
