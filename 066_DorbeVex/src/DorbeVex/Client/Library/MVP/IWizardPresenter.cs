/*
 * Presenter contract for the wizard shell: whether each navigation is possible, button captions,
 * back, next and finish actions, the current step presenter, and StartWizard to begin.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IWizardPresenter : IPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
{
	bool CanMoveBack { get; }

	bool CanMoveNext { get; }

	bool CanFinish { get; }

	/// <summary>
	/// TextMoveNext is read-only, while TextMoveBack and TextSubmit can be set.
	/// </summary>
	string TextMoveNext { get; }

	string TextMoveBack { get; set; }

	string TextSubmit { get; set; }

	bool HideWizardNavigationButtons { get; }

	Image BackgroundImage { get; }

	void InvokeMoveBack();

	void InvokeMoveNext();

	void InvokeFinish();

	IWizardStepPresenter GetCurrentStep();

	void StartWizard();
}
