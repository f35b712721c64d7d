/*
 * Presenter contract for the scan wizard step. The user chooses a scope (AllFolders,
 * JustPersonalFolders or DoNotScan) and categories (docs, images, music, video, custom). For each
 * category and for the total, it exposes a size as long, a count as int and a visibility flag, and
 * each category also has a hint.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP;

public interface IScannerStepPresenter : IPresenter, IWizardStepPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
{
	/// <summary>
	/// These three scope flags are separate bool setters, and the interface itself does not keep
	/// them mutually exclusive.
	/// </summary>
	bool AllFolders { get; set; }

	bool JustPersonalFolders { get; set; }

	bool DoNotScan { get; set; }

	bool ScanDocs { get; set; }

	bool ScanImages { get; set; }

	bool ScanMusic { get; set; }

	bool ScanVideo { get; set; }

	bool ScanCustom { get; set; }

	long DocsFilesSize { get; }

	int DocsFilesCount { get; }

	bool DocsFilesVisible { get; }

	long ImagesFilesSize { get; }

	int ImagesFilesCount { get; }

	bool ImagesFilesVisible { get; }

	long MusicFilesSize { get; }

	int MusicFilesCount { get; }

	bool MusicFilesVisible { get; }

	long VideoFilesSize { get; }

	int VideoFilesCount { get; }

	bool VideoFilesVisible { get; }

	long CustomFilesSize { get; }

	int CustomFilesCount { get; }

	bool CustomFilesVisible { get; }

	long TotalFilesSize { get; }

	int TotalFilesCount { get; }

	bool TotalFilesVisible { get; }

	/// <summary>
	/// Read-only state flags that the view can bind to enable or disable its controls.
	/// </summary>
	bool IsScanning { get; }

	bool ButtonsEnabled { get; }

	bool AdvancedEnabled { get; }

	bool CheckboxesEnabled { get; }

	string DocsHint { get; }

	string ImagesHint { get; }

	string MusicHint { get; }

	string VideoHint { get; }

	string CustomHint { get; }

	bool NotFirstRun { get; }

	bool ScannerTypeSelectorEnabled { get; }

	/// <summary>
	/// Returns a Task, so callers must await it to see exceptions. ViewResultsClicked and
	/// RefreshView are synchronous.
	/// </summary>
	Task AdvancedClicked();

	void ViewResultsClicked();

	void RefreshView();
}
