// Stand-in for Microsoft.WindowsAPICodePack.Dialogs (WindowsAPICodePack, not served; the Vista shell
// file dialog over COM). Only the members 066's FolderBrowserDialogFactory calls: a folder picker that
// hands on to the WinForms FolderBrowserDialog, which works under Mono.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2
    }

    public class CommonOpenFileDialog : IDisposable
    {
        public bool Multiselect { get; set; }

        public bool IsFolderPicker { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog()
        {
            return Show(null);
        }

        public CommonFileDialogResult ShowDialog(IntPtr ownerWindowHandle)
        {
            return Show(ownerWindowHandle == IntPtr.Zero ? null : Control.FromHandle(ownerWindowHandle));
        }

        private CommonFileDialogResult Show(IWin32Window owner)
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = InitialDirectory ?? string.Empty })
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }
                FileName = dialog.SelectedPath;
                return CommonFileDialogResult.Ok;
            }
        }

        public void Dispose()
        {
        }
    }
}
