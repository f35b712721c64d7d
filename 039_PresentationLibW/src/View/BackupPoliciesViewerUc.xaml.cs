using System.Windows.Controls;

namespace PresentationLibW.View
{
    /// <summary>
    /// Interaction logic for BackupPoliciesViewerUc.xaml
    /// </summary>
    public partial class BackupPoliciesViewerUc : UserControl
    {
        public BackupPoliciesViewerUc()
        {
            // Loads the XAML layout. This view has no other code-behind logic.
            InitializeComponent();
        }
    }
}
