/*
 * WPF user control code-behind whose only logic is loading its XAML-defined layout on
 * construction.
 */
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;

namespace PresentationLibW.UserControls
{
    /// <summary>
    /// Interaction logic for MfaRequestPin.xaml
    /// </summary>
    public partial class MfaRequestPin : UserControl
    {
        public MfaRequestPin()
        {
            // Builds the elements declared in the XAML; without this call the control renders
            // empty.
            InitializeComponent();
        }
    }
}
