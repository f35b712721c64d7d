/*
 * Presenter contract for a form with per-field errors and an overall validity flag.
 */
using System;
using System.ComponentModel;

namespace DorbeVex.Client.Library.MVP
{
	public interface IFormPresenter : Core.IPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
	{
		bool IsValid { get; }
	}
}
