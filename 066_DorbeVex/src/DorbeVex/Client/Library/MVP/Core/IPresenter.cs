/*
 * Base presenter contract, bindable, validating and disposable; SetView hands it a view and
 * GetView reads that view back.
 */
using System;
using System.ComponentModel;

namespace DorbeVex.Client.Library.MVP.Core;

public interface IPresenter : IDataErrorInfo, INotifyPropertyChanged, IDisposable
{
	void SetView(IView view);

	IView GetView();
}
