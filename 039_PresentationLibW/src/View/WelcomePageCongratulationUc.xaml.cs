/*
 * Code-behind that builds this WPF control from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using static System.Diagnostics.Debug;

namespace PresentationLibW.View
{
    public partial class WelcomePageCongratulationUc
    {
        public WelcomePageCongratulationUc()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
