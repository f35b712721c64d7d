/*
 * Presenter contract for the sign-in step. It holds both the sign-in and sign-up fields, the admin
 * and auto-login options, and which panel is expanded.
 */
using System;
using System.ComponentModel;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface ISignInStepPresenter : IPresenter, IWizardStepPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
{
	string SignInLogin { get; set; }

	string SignInPassword { get; set; }

	/// <summary>
	/// Read-only choices for SignInLogin and for SignUpSecretQuestion.
	/// </summary>
	string[] SignInLogins { get; }

	string SignUpFullName { get; set; }

	string SignUpEmail { get; set; }

	string SignUpPassword { get; set; }

	string SignUpConfirmPassword { get; set; }

	string SignUpPhone { get; set; }

	string SignUpSecretQuestion { get; set; }

	string[] SignUpSecretQuestions { get; }

	string SignUpSecretAnswer { get; set; }

	bool SignUpIsUltraSafe { get; set; }

	bool SignUpEnableQuestionAnswer { get; }

	string UltraSafeHint { get; }

	bool IsAdmin { get; set; }

	string AdminLogin { get; set; }

	bool AutoLogin { get; set; }

	bool SignInExpanded { get; set; }

	bool SignUpExpanded { get; set; }

	/// <summary>
	/// Calls from the view that report edits to the login fields or clear the login credentials.
	/// </summary>
	void ClearLoginCredentials();

	void UserTouchedLogin();

	void UserTouchedPassword();
}
