/*
 * A single wizard step with a settable Context, Init and Submit methods, matching IsInitialized
 * and IsSubmitted flags, and a presenter.
 */
using System.ComponentModel;
using DorbeVex.Client.Library.MVP;

namespace DorbeVex.Client.Library.Wizards;

public interface IWizardStep : INotifyPropertyChanged
{
	bool IsValid { get; }

	bool IsInitialized { get; }

	bool IsSubmitted { get; }

	WizardContext Context { get; set; }

	void Init();

	void Submit();

	IWizardStepPresenter GetPresenter();
}
