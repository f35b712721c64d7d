/*
 * Code-behind that builds this WPF view from its XAML markup.
 */
using System.Windows.Controls;

namespace PresentationLibW.View
{
    public partial class WelcomePageView
    {
        public WelcomePageView() {
            InitializeComponent();
        }
    }
}
