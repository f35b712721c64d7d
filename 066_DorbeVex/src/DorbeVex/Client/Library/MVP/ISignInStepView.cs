/*
 * View contract for sign-in: it switches between the sign-in and sign-up forms, shows errors or an
 * expired notice, and can hide the phone field.
 */
using System;
using DorbeVex.Client.Library.MVP.Core;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.MVP;

public interface ISignInStepView : IView, IWizardStepView, IDisposable
{
	void ShowError(string message);

	void ShowExpired(Credentials credentials);

	void ShowSignInForm();

	void ShowSignUpForm();

	void HidePhoneNumber();

	bool CanCreateTrialAccount { get; set; }
}
