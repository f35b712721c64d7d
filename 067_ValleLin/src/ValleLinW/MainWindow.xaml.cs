/*
 * Main WPF window whose constructor just loads its XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;
using VALSAFEN.Contracts.Pelnotia;
using ValleLinW;

namespace ValleLinW
{
	public sealed partial class MainWindow : Window
	{
		public MainWindow()
		{
			// Builds the controls declared in the XAML markup.
			this.InitializeComponent();
		}
	}
}
