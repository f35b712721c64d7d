/*
 * Drives the account-creation form: it collects name, e-mail, phone, password and application
 * type, and validates them locally for the view. The SignUp command runs password validation and
 * the context's sign-up call on a background task. Progress is reported through ActionStarted and
 * ActionCompleted. The class subscribes its own handler to ActionCompleted: if the failure was a
 * PasswordComplexValidationException, its message is stored and shown as the password error.
 * Editing name, e-mail, phone or password clears that stored message again. IsEnabled combines
 * IsValid with IsIdle, so the button stays off during a request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.Tools;
using DorbeVex.Client.Library.Wizards;
using DorbeVex.ObraLio.Contracts;
using Resources = DorbeVex.Client.Library.Properties.Resources;

namespace PresentationLibW.ViewModel
{
	public class SignUpViewModel : NotificationObject, ISignUpViewModel, ILoginModuleViewModel, IDataErrorInfo
	{
		private readonly IAccountContext _context;

		private bool _isVisible;

		private bool _isUltrasafe;

		private string _fullName;

		private string _username;

		private string _phone;

		private string _password;

		private string _confirmPassword;

		private ApplicationType _applicationType;

		/// <summary>
		/// Holds the message from the last PasswordComplexValidationException. It blocks IsValid
		/// until cleared, and the indexer shows it in place of the local password rule.
		/// </summary>
		private string _passwordComplexValidationExceptionMessage;

		private bool _isIdle = true;

		public SignUpViewModel(IAccountContext context)
		{
			_context = context;
			// Picks the first offered application type. If the context offers none, FirstOrDefault
			// yields a default pair, so the type becomes default(ApplicationType).
			_applicationType = (_context.AvailableApplicationTypes ?? Enumerable.Empty<KeyValuePair<ApplicationType, string>>()).FirstOrDefault().Key;
			// Subscribing here means ActionCompleted always has a handler when the command invokes
			// it.
			ActionCompleted += ActionCompletedHandler;
		}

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

		public bool IsAvailable => ApplicationSettings.TrialAccountCreation;

		public bool PhoneAvailable => BuildSettings.ShowPhoneOnSignUp;

		public bool IsUltrasafe
		{
			get
			{
				return _isUltrasafe;
			}
			set
			{
				if (_isUltrasafe != value)
				{
					_isUltrasafe = value;
					OnPropertyChanged(() => IsUltrasafe);
				}
			}
		}

		public bool IsUltrasafeVisible => !BuildSettings.HideCreateUltrasafeAccont;

		public bool IsChangeApplicationTypeVisible => ApplicationTypes.Any();

		public string FullName
		{
			get
			{
				return _fullName;
			}
			set
			{
				// Any change to name, e-mail, phone or password drops the stored complexity
				// message, since that message was produced for the earlier input.
				if (_fullName != value)
				{
					_fullName = value;
					ResetPasswordComplexValidationException();
					OnPropertyChanged(() => FullName);
					OnPropertyChanged(() => IsEnabled);
				}
			}
		}

		public string Username
		{
			get
			{
				return _username;
			}
			set
			{
				if (_username != value)
				{
					_username = value;
					ResetPasswordComplexValidationException();
					OnPropertyChanged(() => Username);
					OnPropertyChanged(() => IsEnabled);
				}
			}
		}

		public string Phone
		{
			get
			{
				return _phone;
			}
			set
			{
				if (_phone != value)
				{
					_phone = value;
					ResetPasswordComplexValidationException();
					OnPropertyChanged(() => Phone);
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
					ResetPasswordComplexValidationException();
					OnPropertyChanged(() => Password);
					OnPropertyChanged(() => IsEnabled);
				}
			}
		}

		/// <summary>
		/// Unlike the other fields, this setter keeps the stored complexity message, because that
		/// message concerns the password itself.
		/// </summary>
		public string ConfirmPassword
		{
			get
			{
				return _confirmPassword;
			}
			set
			{
				if (_confirmPassword != value)
				{
					_confirmPassword = value;
					OnPropertyChanged(() => ConfirmPassword);
					OnPropertyChanged(() => IsEnabled);
				}
			}
		}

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

		public ApplicationType ApplicationType
		{
			get
			{
				return _applicationType;
			}
			// This setter has no equality check, so it raises change events even when the value is
			// unchanged.
			set
			{
				_applicationType = value;
				OnPropertyChanged(() => ApplicationType);
				OnPropertyChanged(() => IsEnabled);
			}
		}

		public event EventHandler ActionStarted = delegate
		{
		};

		public event ActionCompletedHandler ActionCompleted;

		public IEnumerable<KeyValuePair<ApplicationType, string>> ApplicationTypes => _context.AvailableApplicationTypes ?? Enumerable.Empty<KeyValuePair<ApplicationType, string>>();

		public DelegateCommand SignUp => new DelegateCommand(delegate
		{
			Task.Factory.StartNew(delegate
			{
				try
				{
					LocalizationManager.SetAppCultureToCurrentThread();
					ActionStarted(null, EventArgs.Empty);
					IsIdle = false;
					// Only name, e-mail, phone, the Ultrasafe flag and the type are passed on; the
					// remaining fields are filled with zeros and empty strings.
					SignUpDetails details = new SignUpDetails(FullName, Username, Phone, 0, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, IsUltrasafe, ApplicationType);
					// The e-mail is passed as both Email and Login. Validation runs before
					// _context.SignUp, so a failure here returns an exception without any sign-up
					// call.
					UserPasswordValidation.ValidatePassword(new UserPasswordValidation.PasswordValidationData
					{
						Email = Username,
						Login = Username,
						Password = Password,
						PhoneNumber = Phone,
						FirstName = FullName
					});

					_context.SignUp(new Credentials
					{
						Login = Username,
						Password = Password
					}, details);
					return (Exception)null;
				}
				catch (Exception ex)
				{
					// Unlike sign-in, a failure here keeps the password and writes nothing to the
					// log.
					return ex;
				}
			}).ContinueWith(delegate(Task<Exception> task)
			{
				IsIdle = true;
				// ActionCompletedHandler is the first subscriber, so the stored password message
				// is updated before the view hears of the result.
				ActionCompleted(task.Result);
			});
		});

		public bool IsValid
		{
			get
			{
				// All of these must hold: every required field is filled, the name has at most 30
				// characters, the e-mail has at most 50 and is a valid address, the password is
				// strong, no stored complexity message is pending, and the two passwords match.
				// For example, a 51-character e-mail fails here even if its format is valid.
				if (!FullName.IsNullOrEmpty() && !Username.IsNullOrEmpty() && !Password.IsNullOrEmpty() && !ConfirmPassword.IsNullOrEmpty() && FullName.IsFullName() && Username.IsEmail() && Username.Length <= 50 && FullName.Length <= 30 && Password.IsStrongPassword() && string.IsNullOrEmpty(_passwordComplexValidationExceptionMessage) && ConfirmPassword == Password)
				{
					return ValidatePhoneNumber();
				}
				return false;
			}
		}

		/// <summary>
		/// A phone number that is filled in must be well formed. For a Business type, when the
		/// phone field is shown, an empty phone fails; for any other type it passes. So Business
		/// with "" gives false, and another type with "" gives true.
		/// </summary>
		private bool ValidatePhoneNumber()
		{
			if (!Phone.IsNullOrEmpty() && !Phone.IsPhoneNumber())
			{
				return false;
			}
			if (ApplicationType == ApplicationType.Business && PhoneAvailable)
			{
				return !Phone.IsNullOrEmpty();
			}
			return true;
		}

		public string UltrasafeToolTip => Resources.UltraSafeReadMore_Text;

		public bool IsEnabled => IsValid && IsIdle;

		public string SignUpButtonText => BuildLoaderExt.BuildUi(Global.BuildLoader).SignUpButtonText;

		public string OpenSsoButtonText => BuildLoaderExt.BuildUi(Global.BuildLoader).OpenSsoButtonText;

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

		/// <summary>
		/// A field that is null gives no message. A stored complexity message is checked before the
		/// local strength rule, so the server's reason is shown first.
		/// </summary>
		public string this[string propertyName]
		{
			get
			{
				if (propertyName == "FullName")
				{
					if (FullName == null)
					{
						return null;
					}
					if (!FullName.IsFullName() || FullName.Length > 30)
					{
						return Resources.SignInStepPresenter_CreateValidationRules_Full_name_must_have_length_from_2_to_30__begin_with_a_letter_and_may_contain_alphabets__spaces__periods_and_hyphens_;
					}
				}
				if (propertyName == "Username")
				{
					if (Username == null)
					{
						return null;
					}
					if (!Username.IsEmail() || Username.Length > 50)
					{
						return Resources.SignInStepPresenter_CreateValidationRules_Email_must_have_length_from_5_to_50_characters_and_have_valid_email_format_;
					}
				}
				if (propertyName == "Password")
				{
					if (Password == null)
					{
						return null;
					}
					if (!string.IsNullOrEmpty(_passwordComplexValidationExceptionMessage))
					{
						return _passwordComplexValidationExceptionMessage;
					}
					if (!Password.IsStrongPassword())
					{
						return Resources.SignInStepPresenter_CreateValidationRules_;
					}
				}
				// This compares with Password even when the value is null, so a null confirmation
				// next to a typed password shows the mismatch message.
				if (propertyName == "ConfirmPassword" && ConfirmPassword != Password)
				{
					return Resources.SignInStepPresenter_CreateValidationRules_Password_and_confirm_password_must_match_;
				}
				// Phone errors are reported only while the phone field is shown.
				if (propertyName == "Phone" && PhoneAvailable)
				{
					if (Phone == null)
					{
						return null;
					}
					if (!Phone.IsPhoneNumber())
					{
						return Resources.SignInStepPresenterBusiness_CreateValidationRules_Phone_number_must_have_length_from_7_to_20_and_may_contain_digits_or________;
					}
				}
				return null;
			}
		}

		public string Error { get; private set; }

		private void ActionCompletedHandler(Exception exception)
		{
			if (exception is PasswordComplexValidationException ex)
			{
				_passwordComplexValidationExceptionMessage = ex.Message;
				// Raising "Password" makes the view query the indexer again, which now returns the
				// stored message.
				OnPropertyChanged("Password");
			}
			else
			{
				ResetPasswordComplexValidationException();
			}
		}

		private void ResetPasswordComplexValidationException()
		{
			// The event is raised only when a message is actually removed, which avoids a change
			// notification on every keystroke.
			bool hadMessage = !string.IsNullOrEmpty(_passwordComplexValidationExceptionMessage);
			_passwordComplexValidationExceptionMessage = string.Empty;
			if (hadMessage)
			{
				OnPropertyChanged("Password");
			}
		}
	}
}
