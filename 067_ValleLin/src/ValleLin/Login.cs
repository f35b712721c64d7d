using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using PresentationLibW.ViewModel;
using VALSAFEN.Client.Core;

namespace ValleLin
{
	/// <summary>
	/// The sign-in window of ValleLin (WPF, Login.xaml), over 039's LoginViewModel, which ValleLinContext
	/// sets as its DataContext: the view model's RequestClose closes it, and LoggedIn tells the context
	/// whether the account context signed in; its errors and an expired account's link are shown in a
	/// message box. The view model raises these from its sign-in tasks, so they are handed to the
	/// window's thread.
	/// </summary>
	internal sealed partial class Login : Window
	{
		public Login()
		{
			InitializeComponent();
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

		private LoginViewModel ViewModel => (LoginViewModel)DataContext;

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(e.NewValue is LoginViewModel viewModel))
				return;

			Title = viewModel.WindowCaption;
			viewModel.RequestClose += success => Dispatcher.Invoke(() =>
			{
				LoggedIn = success;
				Close();
			});
			viewModel.ShowError += message => Dispatcher.Invoke(() => MessageBox.Show(this, message, Title, MessageBoxButton.OK, MessageBoxImage.Warning));
			viewModel.ShowExpired += credentials => Dispatcher.Invoke(() => MessageBox.Show(this, Global.BuildLoader.Build.GetAccountExpiredLink(credentials), Title, MessageBoxButton.OK, MessageBoxImage.Warning));
		}

		// A password box's text cannot be bound, so each change is handed to the view model.
		private void OnSignInPasswordChanged(object sender, RoutedEventArgs e) => ViewModel.SignInViewModel.Password = ((PasswordBox)sender).Password;

		private void OnSignUpPasswordChanged(object sender, RoutedEventArgs e) => ViewModel.SignUpViewModel.Password = ((PasswordBox)sender).Password;

		private void OnSignUpConfirmPasswordChanged(object sender, RoutedEventArgs e) => ViewModel.SignUpViewModel.ConfirmPassword = ((PasswordBox)sender).Password;
	}
}
