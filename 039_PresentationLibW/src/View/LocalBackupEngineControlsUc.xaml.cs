/*
 * WPF user control code-behind whose constructor only loads its XAML-defined content.
 */
namespace PresentationLibW.View {
    public partial class LocalBackupEngineControlsUc : System.Windows.Controls.UserControl {
        public LocalBackupEngineControlsUc() {
            // Named elements from the XAML stay null until this call runs.
            InitializeComponent();
        }
    }
}
