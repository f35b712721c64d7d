/*
 * Drives the sign-in form: it holds the username and password, validates them for the view through
 * IDataErrorInfo, and runs the sign-in call on a background task. The constructor pre-fills the
 * username from the saved last login, or else may load credentials from a per-environment debug
 * file. While a sign-in runs, IsIdle is false, and that turns IsEnabled off. Listeners get
 * ActionStarted before the call and ActionCompleted after it, with null on success or the caught
 * exception on failure.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Alphaleonis.Win32.Filesystem;
using Microsoft.Practices.Prism.Commands;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.ObraLio.Contracts;
using Resources = DorbeVex.Client.Library.Properties.Resources;

namespace PresentationLibW.ViewModel
{
	public class SignInViewModel : LogInViewModelBase, ISignInViewModel, ILoginModuleViewModel, IDataErrorInfo
	{
		private readonly IAccountContext _context;

		private string _username;

		private string _password;

		private bool _isVisible;

		private bool _isIdle = true;

		public SignInViewModel(IAccountContext context)
		{
			// Guard.AgainstNull checks the context; every later sign-in depends on it.
			_context = Guard.AgainstNull(context, "context");
			// An empty saved login becomes null, so the indexer reports no error for the untouched
			// field and ApplyDebugLogin can still run.
			Username = (!string.IsNullOrEmpty(Config.Instance.LastLogin) ? Config.Instance.LastLogin : null);
			ApplyDebugLogin();
		}

		/// <summary>
		/// Runs only when no username was restored. It reads the first two lines of the file,
		/// decrypts each one, and uses them as login and password.
		/// </summary>
		private void ApplyDebugLogin()
		{
			if (Username.IsNullOrEmpty())
			{
				try
				{
					// An empty environment name maps to "live". Otherwise the part after the first
					// ':' is taken and its '-' characters are trimmed, so "x:-qa-" gives "qa". A
					// name without ':' throws here, and the catch below absorbs it.
					var environmentKey = (ApplicationSettings.EnvironmentName.IsNullOrEmpty() ? "live" : ApplicationSettings.EnvironmentName.Split(new char[1]{':'})[1].Trim(new char[1]{'-'}));
					var debugLoginFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DebugLogin." + environmentKey + ".bin");
					if (File.Exists(debugLoginFile))
					{
						var lines = File.ReadAllLines(debugLoginFile);
						var login = StringEncryptionStrong.Decrypt(lines[0], null);
						var password = StringEncryptionStrong.Decrypt(lines[1], null);
						Username = login;
						Password = password;
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public override string Username
		{
			get
			{
				return _username;
			}
			set
			{
				// Raising IsEnabled with the field keeps the button state in step with every edit.
				if (_username != value)
				{
					_username = value;
					OnPropertyChanged(() => Username);
					OnPropertyChanged(() => IsEnabled);
				}
			}
		}

		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				if (_password != value)
				{
					_password = value;
					OnPropertyChanged(() => Password);
					OnPropertyChanged(() => IsEnabled);
				}
			}
		}

		/// <summary>
		/// Reads and writes the shared config value directly, so the sign-up view sees the same
		/// setting.
		/// </summary>
		public bool LogInAutomatically
		{
			get
			{
				return Config.Instance.AutoLogin;
			}
			set
			{
				if (Config.Instance.AutoLogin != value)
				{
					Config.Instance.AutoLogin = value;
					OnPropertyChanged(() => LogInAutomatically);
				}
			}
		}

		/// <summary>
		/// Each read of this property builds a new command.
		/// </summary>
		public DelegateCommand SignIn => new DelegateCommand(delegate
		{
			Task.Factory.StartNew(delegate
			{
				try
				{
					LocalizationManager.SetAppCultureToCurrentThread();
					ActionStarted(null, EventArgs.Empty);
					// This disables the form until the continuation sets IsIdle back to true.
					IsIdle = false;
					var credentials = new Credentials
					{
						Login = Username,
						Password = Password
					};
					_context.SignIn(credentials);
					return (Exception)null;
				}
				catch (Exception ex)
				{
					// Clears only the password on failure and keeps the username for a retry.
					Password = string.Empty;
					SysLog.Error(ex);
					return ex;
				}
			}).ContinueWith(delegate(Task<Exception> task)
			{
				// The continuation runs on success and on failure alike, because the first task
				// returns its exception rather than throwing it.
				IsIdle = true;
				ActionCompleted(task.Result);
			});
		});

		/// <summary>
		/// Both this and IsValid hide the base members with new, so they apply only when called
		/// through this type.
		/// </summary>
		public new bool IsEnabled => IsValid && IsIdle;

		public bool IsIdle
		{
			get
			{
				return _isIdle;
			}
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

		public new bool IsValid
		{
			get
			{
				if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password) && Username.IsUsername())
				{
					return Password.IsPassword();
				}
				return false;
			}
		}

		/// <summary>
		/// Returns null while a field is still null, so a field the user has not touched shows no
		/// error. An empty string still goes through the format check.
		/// </summary>
		public string this[string propertyName]
		{
			get
			{
				if (propertyName == "Username")
				{
					if (Username == null)
					{
						return null;
					}
					if (!Username.IsUsername())
					{
						return Resources.SignInStepPresenter_SignInLoginValidationHint_Login_email_must_have_length_from_5_to_50_and_may_contain_alphabets__integers_or_;
					}
				}
				if (propertyName == "Password")
				{
					if (Password == null)
					{
						return null;
					}
					if (!Password.IsPassword())
					{
						return Resources.SignInStepPresenter_SingInPasswordValidationHint_;
					}
				}
				return null;
			}
		}

		public string Error { get; private set; }

		public event EventHandler ActionStarted = delegate
		{
		};

		public event ActionCompletedHandler ActionCompleted = delegate
		{
		};

		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				if (_isVisible != value)
				{
					_isVisible = value;
					OnPropertyChanged(() => IsVisible);
				}
			}
		}

		public DelegateCommand ForgotPassword => new DelegateCommand(delegate
		{
			ProcessHelper.RunProcess(ApplicationSettings.UrlForgetPasswordPage, null);
		});

		public bool ForgotPasswordVisible => BuildSettings.ShowForgotPassword;
	}
}
