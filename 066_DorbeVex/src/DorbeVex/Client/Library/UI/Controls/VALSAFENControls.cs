// The VALSAFEN controls library the forms derive from and place. It is not in the first commit:
// plain WinForms controls with only the members the forms use.
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.Controls
{
	public class VALSAFENForm : Form
	{
	}

	public class VALSAFENUserControl : UserControl
	{
	}

	public class SButton : Button
	{
	}

	public class ColorButton : Button
	{
	}

	public class WaitButton : Button
	{
	}

	public class SilentTextBox : TextBox
	{
	}

	public class SilentComboBox : ComboBox
	{
	}

	public class PictureCheckBox : CheckBox
	{
	}

	public class PictureRadioButton : RadioButton
	{
	}

	public class PictureComboBox : ComboBox
	{
	}

	public class SExpando : Panel
	{
	}

	public class SPanel : Panel
	{
	}

	public class SListView : ListView
	{
	}

	public class SColumnHeader : ColumnHeader
	{
	}

	public class STreeView : TreeView
	{
	}

	public class EditingListView : ListView
	{
	}

	public class ListViewWithSortMark : ListView
	{
	}

	public class CustomDrawGroupBox : GroupBox
	{
	}

	public class SeparatorLine : Control
	{
	}

	public class InfoBox : Label
	{
	}

	public class WeekDaySelector : UserControl
	{
	}
}
