using System.Windows.Controls;

namespace PresentationLibW.View
{
    /// <summary>
    /// Interaction logic for BaremetalConfigUc.xaml
    /// </summary>
    public partial class BaremetalConfigUc : UserControl
    {
        public BaremetalConfigUc()
        {
            // Loads the XAML form. Named elements are assigned to their fields only by this call.
            InitializeComponent();
        }
    }
}
