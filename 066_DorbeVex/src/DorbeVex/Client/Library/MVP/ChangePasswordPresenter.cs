using System.ComponentModel;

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
}
