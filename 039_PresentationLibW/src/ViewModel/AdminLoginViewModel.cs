using System;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Commands;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.ObraLio.Contracts;

namespace PresentationLibW.ViewModel
{
	/// <summary>
	/// The login window's admin sign-in: an administrator signs in to a backup user's account with
	/// the administrator's own login and password (the server decides whether that admin may).
	/// </summary>
	public class AdminLoginViewModel : LogInViewModelBase, IAdminLoginViewModel
	{
		private readonly IAccountContext _context;

		private string _username;

		private string _adminUsername;

		private string _adminPassword;

		private bool _isVisible;

		private bool _isIdle = true;

		public AdminLoginViewModel(IAccountContext context)
		{
			_context = Guard.AgainstNull(context, "context");
		}

		public event EventHandler ActionStarted = delegate
		{
		};

		public event ActionCompletedHandler ActionCompleted = delegate
		{
		};

		public bool IsVisible
		{
			get => _isVisible;
			set
			{
				if (_isVisible != value)
				{
					_isVisible = value;
					OnPropertyChanged(() => IsVisible);
				}
			}
		}

		/// <summary>
		/// The backup user's login the administrator signs in to.
		/// </summary>
		public override string Username
		{
			get => _username;
			set
			{
				if (_username != value)
				{
					_username = value;
					OnPropertyChanged(() => Username);
					OnPropertyChanged(() => IsEnabled);
				}
			}
		}

		public string AdminUsername
		{
			get => _adminUsername;
			set
			{
				if (_adminUsername != value)
				{
					_adminUsername = value;
					OnPropertyChanged(() => AdminUsername);
					OnPropertyChanged(() => IsEnabled);
				}
			}
		}

		public string AdminPassword
		{
			get => _adminPassword;
			set
			{
				if (_adminPassword != value)
				{
					_adminPassword = value;
					OnPropertyChanged(() => AdminPassword);
					OnPropertyChanged(() => IsEnabled);
				}
			}
		}

		/// <summary>
		/// As the sign-in step's admin mode: the user's login in a valid form, the admin login and
		/// a password.
		/// </summary>
		public bool IsValid => !string.IsNullOrEmpty(Username) && Username.IsUsername()
			&& !string.IsNullOrEmpty(AdminUsername) && AdminPassword.IsPassword();

		public bool IsEnabled => IsValid && IsIdle;

		public bool IsIdle
		{
			get => _isIdle;
			private set
			{
				if (_isIdle != value)
				{
					_isIdle = value;
					OnPropertyChanged(() => IsIdle);
					OnPropertyChanged(() => IsEnabled);
				}
			}
		}

		/// <summary>
		/// Signs in on a pool thread; the outcome (null on success) goes to ActionCompleted.
		/// </summary>
		public DelegateCommand LoginAsAdmin => new DelegateCommand(delegate
		{
			Task.Factory.StartNew(delegate
			{
				try
				{
					LocalizationManager.SetAppCultureToCurrentThread();
					ActionStarted(null, EventArgs.Empty);
					IsIdle = false;
					_context.LoginAsAdmin(new Credentials
					{
						Login = AdminUsername,
						Password = AdminPassword
					}, Username);
					return (Exception)null;
				}
				catch (Exception ex)
				{
					AdminPassword = string.Empty;
					SysLog.Error(ex);
					return ex;
				}
			}).ContinueWith(delegate(Task<Exception> task)
			{
				IsIdle = true;
				ActionCompleted(task.Result);
			});
		});
	}
}
