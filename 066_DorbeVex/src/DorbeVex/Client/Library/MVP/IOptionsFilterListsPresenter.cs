/*
 * Presenter contract for include and exclude filter lists over files and folders. Toggles say
 * which filters are on, and IsValid is read-only. Save commits the entered values. Re-listing
 * IDataErrorInfo, INotifyPropertyChanged and IDisposable adds nothing, because IPresenter already
 * includes them.
 */
using System;
using System.ComponentModel;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IOptionsFilterListsPresenter : IPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
{
	bool IncludeFilterEnabled { get; set; }

	bool ExcludeFilterEnabled { get; set; }

	bool AllFiltersDisabled { get; set; }

	string IncludeFilesFilter { get; set; }

	string ExcludeFilesFilter { get; set; }

	bool IsValid { get; }

	string IncludeFoldersFilter { get; set; }

	string ExcludeFoldersFilter { get; set; }

	void Save();
}
