using System;
using System.ComponentModel;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Contracts.Shared;
using VALSAFEN.SharedEverywhere;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP
{
	public interface IChangePasswordPresenter : Core.IPresenter, IDataErrorInfo, INotifyPropertyChanged, System.IDisposable
	{
		string CurrentPassword { get; set; }
		string NewPassword { get; set; }
		string ConfirmNewPassword { get; set; }
		/// <summary>
		/// ChangePassword should only be called while IsValid is true.
		/// </summary>
		bool IsValid { get; }
		void ChangePassword();
	}

	/// <summary>
	/// The presenter reports results through the view as warnings or information.
	/// </summary>
	public interface IChangePasswordView : Core.IView, System.IDisposable
	{
		void NotifyWarning(string message);
		void NotifyInformation(string message);
	}

	/// <summary>
	/// The options page's password change for the signed-in account. The new password follows the
	/// server's rule and is typed twice; the current one must be the account's own, or the change is
	/// refused before the server is asked (the server is sent the stored password). The server
	/// changes it (Account.ChangePassword), then the account is saved with the new one.
	/// </summary>
	public class ChangePasswordPresenter : IChangePasswordPresenter
	{
		private readonly Account account;
		private IChangePasswordView view;
		private string currentPassword;
		private string newPassword;
		private string confirmNewPassword;

		public ChangePasswordPresenter(Account account)
		{
			this.account = account;
		}

		public string CurrentPassword
		{
			get { return currentPassword; }
			set { currentPassword = value; OnPropertyChanged(string.Empty); }
		}

		public string NewPassword
		{
			get { return newPassword; }
			set { newPassword = value; OnPropertyChanged(string.Empty); }
		}

		public string ConfirmNewPassword
		{
			get { return confirmNewPassword; }
			set { confirmNewPassword = value; OnPropertyChanged(string.Empty); }
		}

		public bool IsValid
		{
			get { return !string.IsNullOrEmpty(CurrentPassword) && NewPassword.IsStrongPassword() && NewPassword == ConfirmNewPassword; }
		}

		public void ChangePassword()
		{
			if (CurrentPassword != account.Password)
			{
				view.NotifyWarning(ResultCode.InvalidUserPassword.Description());
				return;
			}
			try
			{
				account.ChangePassword(NewPassword);
				new AccountRepository(VALSAFEN.Client.Core.DB.DB.Config()).Save(account);
			}
			catch (Exception ex)
			{
				view.NotifyWarning(ex.Message);
				return;
			}
			CurrentPassword = NewPassword = ConfirmNewPassword = string.Empty;
			view.NotifyInformation(DorbeVex.Common.Resources.MB_ChangePassword_PasswordChangeSuccess);
		}

		/// <summary>
		/// A typed new password breaks the server's rule, or a typed confirmation differs from it.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				if (columnName == nameof(NewPassword) && !string.IsNullOrEmpty(NewPassword) && !NewPassword.IsStrongPassword())
					return ResultCode.InvalidParameterUserPassword.Description();
				if (columnName == nameof(ConfirmNewPassword) && !string.IsNullOrEmpty(ConfirmNewPassword) && ConfirmNewPassword != NewPassword)
					return Properties.Resources.SignInStepPresenter_CreateValidationRules_Password_and_confirm_password_must_match_;
				return null;
			}
		}

		public string Error
		{
			get { return null; }
		}

		public void SetView(IView view)
		{
			this.view = (IChangePasswordView)view;
		}

		public IView GetView()
		{
			return view;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
		}

		public void Dispose()
		{
		}
	}
}
