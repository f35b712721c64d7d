/*
 * What every wizard step presenter adds to IPresenter: validity, next text, a wait message,
 * headline and instruction, and logo and navigation visibility.
 */
using System;
using System.ComponentModel;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IWizardStepPresenter : IPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
{
	bool IsValid { get; }

	string TextMoveNext { get; }

	string WaitMessage { get; }

	string Instruction { get; }

	string Headline { get; }

	bool DoShowLogo { get; }

	bool HideWizardNavigationButtons { get; set; }

	/// <summary>
	/// Returns whether this step dealt with the exception.
	/// </summary>
	bool HandleException(Exception exception);
}
