/*
 * Presenter contract for a wizard step where a pass phrase is entered again.
 */
using System.ComponentModel;

namespace DorbeVex.Client.Library.MVP
{
	public interface IConfirmPassPhraseStepPresenter : Core.IPresenter, IWizardStepPresenter, IDataErrorInfo, INotifyPropertyChanged, System.IDisposable
	{
		string PassPhrase { get; set; }
	}
}
