using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using PresentationLibW.ViewModel;

namespace ValleLin
{
	/// <summary>
	/// The sign-in window of ValleLin (WPF), over 039's LoginViewModel, which ValleLinContext sets as
	/// its DataContext: the view model's RequestClose closes it, and LoggedIn tells the context
	/// whether the account context signed in; its errors are shown in a message box.
	/// </summary>
	internal sealed class Login : Window
	{
		public Login()
		{
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
			SizeToContent = SizeToContent.WidthAndHeight;
			DataContextChanged += OnDataContextChanged;
		}

		public bool LoggedIn { get; private set; }

		/// <summary>
		/// Takes the Windows Forms application icon, as the home page does.
		/// </summary>
		public new Icon Icon
		{
			get => null;
			set => base.Icon = Imaging.CreateBitmapSourceFromHIcon(value.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(e.NewValue is LoginViewModel viewModel))
				return;

			Title = viewModel.WindowCaption;
			viewModel.RequestClose += success =>
			{
				LoggedIn = success;
				Close();
			};
			viewModel.ShowError += message => MessageBox.Show(this, message, Title, MessageBoxButton.OK, MessageBoxImage.Warning);
		}
	}
}
