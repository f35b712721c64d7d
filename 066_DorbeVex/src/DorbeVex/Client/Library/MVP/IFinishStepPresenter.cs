/*
 * Presenter contract for the wizard's finishing step, which exposes one URL.
 */
using System;
using System.ComponentModel;

namespace DorbeVex.Client.Library.MVP
{
	public interface IFinishStepPresenter : Core.IPresenter, IWizardStepPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
	{
		string Url { get; }
	}
}
