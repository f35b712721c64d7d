/*
 * Presenter contract for scanner settings: excluded folders and files, excluded file types as one
 * string, and a flag for each expandable section.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface ISmartScannerSettingsPresenter : IPresenter, IFormPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
{
	/// <summary>
	/// IReadOnlyCollection has no mutators, so a changed list must be assigned in full through the
	/// setter.
	/// </summary>
	IReadOnlyCollection<string> ExcludeFolders { get; set; }

	IReadOnlyCollection<string> ExcludeFiles { get; set; }

	string ExcludeFileTypes { get; set; }

	bool IncludeFoldersExpanded { get; set; }

	bool IncludeFileSizesExpanded { get; set; }

	bool ExcludeFoldersExpanded { get; set; }

	bool ExcludeFileTypesExpanded { get; set; }

	bool ExcludeFilesExpanded { get; set; }

	bool CustomFileTypesExpanded { get; set; }
}
