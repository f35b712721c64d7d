/*
 * Presenter contract for a Windows credentials dialog with login, password and confirmation,
 * domain, title and description. It exposes validity and the resulting WindowsCredentials.
 */
using System;
using DorbeVex.Client.Library.Core.TaskScheduler;
using System.ComponentModel;
using DorbeVex.Client.Library.Core;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IWindowsCredentialsPresenter : IPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
{
	bool IsValid { get; }

	string Title { get; }

	string Description { get; }

	string Login { get; set; }

	string Password { get; set; }

	string ConfirmPassword { get; set; }

	string CurrentDomain { get; set; }

	WindowsCredentials WindowsCredentials { get; }

	/// <summary>
	/// Checks the entered credentials against the given domain and answers with a bool.
	/// </summary>
	bool ValidateWindowsCredentials(string domain);
}
