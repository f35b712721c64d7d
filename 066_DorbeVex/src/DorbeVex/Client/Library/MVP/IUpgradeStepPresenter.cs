/*
 * Presenter contract for an upgrade step that exposes a Url and whether it changed.
 */
using System;
using System.ComponentModel;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IUpgradeStepPresenter : IPresenter, IWizardStepPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
{
	string Url { get; }

	bool UpgradeUrlChanged { get; }
}
