/*
 * Code-behind for a WPF user control whose constructor only loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace PresentationLibW.View
{
    /// <summary>
    /// Interaction logic for BaremetalBackupEngineControlsUc.xaml
    /// </summary>
    public partial class BaremetalBackupEngineControlsUc : UserControl
    {
        public BaremetalBackupEngineControlsUc()
        {
            InitializeComponent();
        }
    }
}
