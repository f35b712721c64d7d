using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace DorbeVex.Client.Library.UI.Tools
{
	public static class FolderBrowserDialogFactory
	{
		/// <summary>
		/// Builds a single-selection folder picker; a null or empty start folder leaves the
		/// dialog's own default.
		/// </summary>
		public static CommonOpenFileDialog Create(string initialDirectory = null)
		{
			CommonOpenFileDialog commonOpenFileDialog = new CommonOpenFileDialog();
			commonOpenFileDialog.Multiselect = false;
			commonOpenFileDialog.IsFolderPicker = true;
			if (!string.IsNullOrEmpty(initialDirectory))
			{
				commonOpenFileDialog.InitialDirectory = initialDirectory;
			}
			return commonOpenFileDialog;
		}
		/// <summary>
		/// Parents the dialog to the control's form so it stays modal over it; with no control or
		/// no hosting form it opens unowned.
		/// </summary>
		public static CommonFileDialogResult ShowDialog(this CommonOpenFileDialog dialog, UserControl control)
		{
			if (control != null && control.ParentForm != null)
			{
				return dialog.ShowDialog(control.ParentForm.Handle);
			}
			return dialog.ShowDialog();
		}
	}
}
