using System.Linq;
using System.Threading.Tasks;
using VALSAFEN.Client.Core.Engines.Backup.SmartScanner;
using DorbeVex.Client.Library.MVP;
using DorbeVex.Client.Library.MVP.Presenters.Core;

namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The scanner step's page: which kinds of files the smart scanner looks for (the five
    /// accumulators of the scan settings: documents, images, music, videos, custom), where it
    /// looks (all folders or just the personal ones), or no scan at all; and what a scan found.
    /// </summary>
    public class ScannerStepPresenter : WizardStepPresenter<ScannerStep, IScannerStepView>, IScannerStepPresenter
    {
        public ScannerStepPresenter(ScannerStep step) : base(step)
        {
        }

        private SmartScannerSettings Settings
        {
            get { return Step.SmartScannerSettings; }
        }

        private SmartScannerAccumulator Accumulator(int index)
        {
            return Settings.Accumulators()[index];
        }

        private void SetScan(int index, bool value)
        {
            Accumulator(index).Enabled = value;
            Step.HasChanges = true;
            OnPropertyChanged(string.Empty);
        }

        private long FilesSize(int index)
        {
            return Accumulator(index).Files().Sum(f => f.Size);
        }

        public bool AllFolders
        {
            get { return !Settings.ScanJustPersonal; }
            set { Settings.ScanJustPersonal = !value; OnPropertyChanged(string.Empty); }
        }

        public bool JustPersonalFolders
        {
            get { return Settings.ScanJustPersonal; }
            set { Settings.ScanJustPersonal = value; OnPropertyChanged(string.Empty); }
        }

        public bool DoNotScan
        {
            get { return Step.DoNotScan; }
            set { Step.DoNotScan = value; OnPropertyChanged(string.Empty); }
        }

        public bool ScanDocs { get { return Accumulator(0).Enabled; } set { SetScan(0, value); } }

        public bool ScanImages { get { return Accumulator(1).Enabled; } set { SetScan(1, value); } }

        public bool ScanMusic { get { return Accumulator(2).Enabled; } set { SetScan(2, value); } }

        public bool ScanVideo { get { return Accumulator(3).Enabled; } set { SetScan(3, value); } }

        public bool ScanCustom { get { return Accumulator(4).Enabled; } set { SetScan(4, value); } }

        public long DocsFilesSize { get { return FilesSize(0); } }

        public int DocsFilesCount { get { return Accumulator(0).FilesCount; } }

        public bool DocsFilesVisible { get { return ScanDocs && !DoNotScan; } }

        public long ImagesFilesSize { get { return FilesSize(1); } }

        public int ImagesFilesCount { get { return Accumulator(1).FilesCount; } }

        public bool ImagesFilesVisible { get { return ScanImages && !DoNotScan; } }

        public long MusicFilesSize { get { return FilesSize(2); } }

        public int MusicFilesCount { get { return Accumulator(2).FilesCount; } }

        public bool MusicFilesVisible { get { return ScanMusic && !DoNotScan; } }

        public long VideoFilesSize { get { return FilesSize(3); } }

        public int VideoFilesCount { get { return Accumulator(3).FilesCount; } }

        public bool VideoFilesVisible { get { return ScanVideo && !DoNotScan; } }

        public long CustomFilesSize { get { return FilesSize(4); } }

        public int CustomFilesCount { get { return Accumulator(4).FilesCount; } }

        public bool CustomFilesVisible { get { return ScanCustom && !DoNotScan; } }

        public long TotalFilesSize { get { return Settings.ScannedFiles.Sum(f => f.Size); } }

        public int TotalFilesCount { get { return Settings.SmartScannerFilesCount; } }

        public bool TotalFilesVisible { get { return !DoNotScan; } }

        public bool IsScanning { get { return Step.IsScanning; } }

        public bool ButtonsEnabled { get { return !IsScanning; } }

        public bool AdvancedEnabled { get { return !IsScanning && !DoNotScan; } }

        public bool CheckboxesEnabled { get { return !IsScanning && !DoNotScan; } }

        public string DocsHint { get { return Accumulator(0).FilterFileExtension?.ToString(); } }

        public string ImagesHint { get { return Accumulator(1).FilterFileExtension?.ToString(); } }

        public string MusicHint { get { return Accumulator(2).FilterFileExtension?.ToString(); } }

        public string VideoHint { get { return Accumulator(3).FilterFileExtension?.ToString(); } }

        public string CustomHint { get { return Settings.CustomFileTypesString; } }

        public bool NotFirstRun { get { return Step.NotFirstRun; } }

        public bool ScannerTypeSelectorEnabled { get { return !IsScanning; } }

        public Task AdvancedClicked()
        {
            if (View.ShowAdvancedOptions(Settings))
            {
                Step.HasChanges = true;
                OnPropertyChanged(string.Empty);
            }
            return Task.FromResult(0);
        }

        public void ViewResultsClicked()
        {
            View.ShowScanResults(Settings.Accumulators());
        }

        public void RefreshView()
        {
            OnPropertyChanged(string.Empty);
        }
    }
}
