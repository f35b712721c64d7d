using System.Windows;
using System.Windows.Interop;

namespace VALSAFEN.UI.Shared.Tools
{
    /// <summary>
    /// Folder picker for the WPF pages (039's bare-metal target folder): the Windows folder browser
    /// shown over the owning window, starting at SelectedPath and answering the folder chosen.
    /// </summary>
    public class VistaFolderBrowserDialog
    {
        public string SelectedPath { get; set; }

        /// <summary>
        /// True when a folder was chosen (SelectedPath then holds it), false when the user cancelled.
        /// A null owner shows the dialog without one.
        /// </summary>
        public bool? ShowDialog(Window owner)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = SelectedPath })
            {
                var result = owner == null
                    ? dialog.ShowDialog()
                    : dialog.ShowDialog(new OwnerWindow(new WindowInteropHelper(owner).Handle));
                if (result != System.Windows.Forms.DialogResult.OK)
                    return false;

                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }

        private sealed class OwnerWindow : System.Windows.Forms.IWin32Window
        {
            public OwnerWindow(System.IntPtr handle)
            {
                Handle = handle;
            }

            public System.IntPtr Handle { get; }
        }
    }
}
