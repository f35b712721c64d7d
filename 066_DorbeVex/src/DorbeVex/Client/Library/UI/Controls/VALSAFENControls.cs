// The VALSAFEN controls library the forms derive from and place. It is not in the first commit:
// plain WinForms controls with only the members the forms use.
using System.Drawing;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.Controls
{
	public class VALSAFENForm : Form
	{
		/// <summary>
		/// The window's title (CalnoNo's RecoverProgressForm shows its progress there).
		/// </summary>
		public string TitleText
		{
			get { return Text; }
			set { Text = value; }
		}
	}

	public class VALSAFENUserControl : UserControl
	{
		/// <summary>
		/// The log of the derived control's type.
		/// </summary>
		protected Operations.Logger.ILog Log
		{
			get { return Operations.Logger.LogManager.GetLog(GetType()); }
		}
	}

	/// <summary>
	/// A button with rounded corners and a text shadow, kept as the forms set them; the image at
	/// ImageIndexHot shows while the mouse is over it.
	/// </summary>
	public class SButton : Button
	{
		private int normalImageIndex = -1;

		public int CornerRadius { get; set; }

		public Corners RoundCorners { get; set; }

		public System.Drawing.Color TextShadowColor { get; set; }

		public int ImageIndexHot { get; set; } = -1;

		protected override void OnMouseEnter(System.EventArgs e)
		{
			normalImageIndex = ImageIndex;
			if (ImageIndexHot >= 0) ImageIndex = ImageIndexHot;
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(System.EventArgs e)
		{
			if (ImageIndexHot >= 0) ImageIndex = normalImageIndex;
			base.OnMouseLeave(e);
		}
	}

	/// <summary>
	/// A button drawn in gradient colours; the colours are kept as the forms set them.
	/// </summary>
	public class ColorButton : Button
	{
		public System.Drawing.Drawing2D.LinearGradientMode GradientStyle { get; set; }
		public System.Drawing.Color NormalColorA { get; set; }
		public System.Drawing.Color NormalColorB { get; set; }
		public System.Drawing.Color NormalBorderColor { get; set; }
		public System.Drawing.Color HoverColorA { get; set; }
		public System.Drawing.Color HoverColorB { get; set; }
		public System.Drawing.Color HoverBorderColor { get; set; }
		public System.Drawing.Color FocusColor { get; set; }
		public System.Drawing.Color DisableColorA { get; set; }
		public System.Drawing.Color DisableColorB { get; set; }
		public System.Drawing.Color DisableForeColor { get; set; }
		public System.Drawing.Color DisableBorderColor { get; set; }
	}

	/// <summary>
	/// A button with two states: Ready shows ReadyPicture and its text, Wait shows WaitPicture and
	/// TextWait; a click raises ReadyClick or WaitClick by the state.
	/// </summary>
	public class WaitButton : Button
	{
		public enum WaitState
		{
			Ready,
			Wait
		}

		private WaitState state;
		private string readyText;

		public event System.EventHandler ReadyClick;
		public event System.EventHandler WaitClick;

		public Image WaitPicture { get; set; }

		public Image ReadyPicture { get; set; }

		public string TextWait { get; set; }

		public LinkArea LinkAreaWait { get; set; }

		public WaitState State
		{
			get { return state; }
			set
			{
				if (value == WaitState.Wait && state == WaitState.Ready)
				{
					readyText = Text;
				}
				state = value;
				Image = value == WaitState.Wait ? WaitPicture : ReadyPicture;
				Text = value == WaitState.Wait ? TextWait : readyText ?? Text;
			}
		}

		protected override void OnClick(System.EventArgs e)
		{
			base.OnClick(e);
			var handler = state == WaitState.Wait ? WaitClick : ReadyClick;
			if (handler != null) handler(this, e);
		}
	}

	public class SilentTextBox : TextBox
	{
	}

	public class SilentComboBox : ComboBox
	{
	}

	public class PictureCheckBox : CheckBox
	{
		/// <summary>
		/// The hint text of the box.
		/// </summary>
		public string ToolTip { get; set; }
	}

	public class PictureRadioButton : RadioButton
	{
	}

	/// <summary>
	/// A drop-down whose items (PictureComboBoxItem) each name an image of ImageList.
	/// </summary>
	public class PictureComboBox : ComboBox
	{
		public ImageList ImageList { get; set; }
	}

	/// <summary>
	/// An entry of a PictureComboBox: what it shows and the index of its image (-1 for none).
	/// </summary>
	public class PictureComboBoxItem
	{
		public PictureComboBoxItem(object item, int imageIndex)
		{
			Item = item;
			ImageIndex = imageIndex;
		}

		public object Item { get; private set; }

		public int ImageIndex { get; private set; }

		public override string ToString()
		{
			return Item == null ? string.Empty : Item.ToString();
		}
	}

	public class SExpando : Panel
	{
	}

	public class SPanel : Panel
	{
	}

	public class SListView : ListViewWithSortMark
	{
	}

	public class SColumnHeader : ColumnHeader
	{
	}

	public class STreeView : TreeView
	{
	}

	/// <summary>
	/// A list whose sub-items are edited in place: StartEditing lays the editing control over the
	/// cell, and leaving it ends the edit with SubItemEndEditing.
	/// </summary>
	public class EditingListView : ListView
	{
		private Control editingControl;
		private ListViewItem editItem;
		private int editSubItem;

		public event SubItemEndEditingEventHandler SubItemEndEditing;

		/// <summary>
		/// A click on a cell (a double click when DoubleClickActivation is set).
		/// </summary>
		public event SubItemEventHandler SubItemClicked;

		/// <summary>
		/// Asks the owner to paint a cell; a handler that sets Cancel leaves it to the default
		/// painting. Handlers make the list draw its cells itself.
		/// </summary>
		public event CustomDrawHandler CustomDraw
		{
			add { customDraw += value; OwnerDraw = true; }
			remove { customDraw -= value; }
		}

		private CustomDrawHandler customDraw;

		public bool DoubleClickActivation { get; set; }

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (!DoubleClickActivation)
				RaiseSubItemClicked(e.Location);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (DoubleClickActivation)
				RaiseSubItemClicked(e.Location);
		}

		private void RaiseSubItemClicked(Point location)
		{
			ListViewHitTestInfo hit = HitTest(location);
			var handler = SubItemClicked;
			if (handler != null && hit.Item != null && hit.SubItem != null)
				handler(this, new SubItemEventArgs(hit.Item, hit.Item.SubItems.IndexOf(hit.SubItem)));
		}

		protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawDefault = true;
			base.OnDrawColumnHeader(e);
		}

		protected override void OnDrawItem(DrawListViewItemEventArgs e)
		{
			// Cells are drawn one by one in the details view; the other views draw whole items.
			e.DrawDefault = View != View.Details;
			base.OnDrawItem(e);
		}

		protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
		{
			var args = new CalnoNo.TreeView.EditingListView.CustomDrawEventArgs(e.Graphics, e.Bounds, e.Item, e.ColumnIndex);
			if (customDraw != null)
				customDraw(this, args);
			e.DrawDefault = args.Cancel;
			base.OnDrawSubItem(e);
		}

		public void StartEditing(Control c, ListViewItem item, int subItem)
		{
			EndEditing(true);
			Rectangle bounds = item.SubItems[subItem].Bounds;
			c.Parent = this;
			c.Bounds = new Rectangle(bounds.Left, bounds.Top, bounds.Width, c.Height);
			c.Visible = true;
			c.BringToFront();
			c.Focus();
			editingControl = c;
			editItem = item;
			editSubItem = subItem;
			c.Leave += EditingControlLeave;
		}

		private void EditingControlLeave(object sender, System.EventArgs e)
		{
			EndEditing(true);
		}

		public void EndEditing(bool acceptChanges)
		{
			if (editingControl == null)
			{
				return;
			}
			Control c = editingControl;
			editingControl = null;
			c.Leave -= EditingControlLeave;
			c.Visible = false;
			var handler = SubItemEndEditing;
			if (handler != null) handler(this, new SubItemEndEditingEventArgs(editItem, editSubItem, c, !acceptChanges));
		}
	}

	/// <summary>
	/// A list whose column headers sort it: a click on a header asks for that column in ascending
	/// order, a second click on the same one turns the order round. The owner sorts its rows in
	/// SortDirectionChange.
	/// </summary>
	public class ListViewWithSortMark : ListView
	{
		private int sortColumn = -1;
		private SortOrder sortOrder = SortOrder.None;

		public event System.EventHandler<SortDirectionChangeEventArgs> SortDirectionChange;

		public void SetVirtualListSize(int size)
		{
			VirtualListSize = size;
		}

		protected override void OnColumnClick(ColumnClickEventArgs e)
		{
			base.OnColumnClick(e);
			sortOrder = e.Column == sortColumn && sortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
			sortColumn = e.Column;
			var handler = SortDirectionChange;
			if (handler != null) handler(this, new SortDirectionChangeEventArgs(sortColumn, sortOrder));
		}
	}

	public static class ListViewExtensions
	{
		/// <summary>
		/// Sets the row count of a list in virtual mode.
		/// </summary>
		public static void SetVirtualListSize(this ListView listView, int size)
		{
			listView.VirtualListSize = size;
		}
	}

	public class SortDirectionChangeEventArgs : System.EventArgs
	{
		public SortDirectionChangeEventArgs(int column, SortOrder sortOrder)
		{
			Column = column;
			SortOrder = sortOrder;
		}

		public int Column { get; private set; }

		public SortOrder SortOrder { get; private set; }
	}

	public class CustomDrawGroupBox : GroupBox
	{
	}

	public class TransparentGroupBox : GroupBox
	{
		public void SetTransparent()
		{
			BackColor = System.Drawing.Color.Transparent;
		}
	}

	/// <summary>
	/// A one-pixel etched line between parts of a form.
	/// </summary>
	public class SeparatorLine : ScrollableControl
	{
		private Orientation _orientation = Orientation.Horizontal;

		public Orientation Orientation
		{
			get { return _orientation; }
			set
			{
				_orientation = value;
				Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_orientation == Orientation.Horizontal)
				ControlPaint.DrawBorder3D(e.Graphics, 0, 0, Width, 2, Border3DStyle.Etched, Border3DSide.Top);
			else
				ControlPaint.DrawBorder3D(e.Graphics, 0, 0, 2, Height, Border3DStyle.Etched, Border3DSide.Left);
		}
	}

	/// <summary>
	/// A framed text (given as RTF, shown as its plain text) with an optional picture and margins.
	/// </summary>
	public class InfoBox : Label
	{
		private int textMarginRight;
		private int textMarginTop;

		public bool AllowBold { get; set; }

		public Color BorderColor { get; set; }

		public int ImageMarginLeft { get; set; }

		public int ImageMarginTop { get; set; }

		public Image InfoImage
		{
			get { return Image; }
			set { Image = value; }
		}

		public string Rtf
		{
			get { return Text; }
			set
			{
				if (string.IsNullOrEmpty(value) || !value.StartsWith(@"{\rtf", System.StringComparison.Ordinal))
				{
					Text = value ?? string.Empty;
					return;
				}
				using (var box = new RichTextBox { Rtf = value })
				{
					Text = box.Text;
				}
			}
		}

		public int TextMarginRigth
		{
			get { return textMarginRight; }
			set { textMarginRight = value; Padding = new Padding(Padding.Left, textMarginTop, value, Padding.Bottom); }
		}

		public int TextMarginTop
		{
			get { return textMarginTop; }
			set { textMarginTop = value; Padding = new Padding(Padding.Left, value, textMarginRight, Padding.Bottom); }
		}
	}

	/// <summary>
	/// A drop-down of the seven week days (in the current culture's names); Value is the day chosen.
	/// </summary>
	public class WeekDaySelector : ComboBox
	{
		public WeekDaySelector()
		{
			foreach (System.DayOfWeek day in System.Enum.GetValues(typeof(System.DayOfWeek)))
				Items.Add(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(day));
		}

		public System.DayOfWeek Value
		{
			get { return SelectedIndex < 0 ? System.DayOfWeek.Sunday : (System.DayOfWeek)SelectedIndex; }
			set { SelectedIndex = (int)value; }
		}
	}
}
