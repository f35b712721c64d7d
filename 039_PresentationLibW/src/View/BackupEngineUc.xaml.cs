using System.Windows;
using System.Windows.Controls;
using VALSAFEN.UI.Shared;

namespace PresentationLibW.View
{
    /// <summary>
    /// Interaction logic for BackupEngineUc.xaml.
    /// </summary>
    public partial class BackupEngineUc : UserControl
    {
        /// <summary>
        /// Runs on every DataContext change. A null context leaves Name unchanged, so the control
        /// keeps the previous viewmodel's name.
        /// </summary>
        public BackupEngineUc()
        {
            InitializeComponent();

            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue != null) // name the control after the viewmodel type
                    Name = e.NewValue.GetType().Name + "TopGroup";
            };
        }
    }
}
