using System.ComponentModel;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Events;
using DorbeVex.Client.Library.MVP.Core;

namespace DorbeVex.Client.Library.MVP.Presenters
{
    /// <summary>
    /// The include and exclude filter lists of the account's user settings (IFilterSettings),
    /// which the online backup filter reads. One mode at a time: turning on one list turns off the
    /// other, and "no filtering" turns off both. Save writes the settings and raises
    /// OptionsFilterSavedEvent, so the backup's cached filter is built again.
    /// </summary>
    public class OptionsFilterListsPresenter : IOptionsFilterListsPresenter
    {
        private readonly IUserSettings settings;
        private IView view;
        private bool includeFilterEnabled;
        private bool excludeFilterEnabled;

        public OptionsFilterListsPresenter(IUserSettings settings)
        {
            this.settings = settings;
            includeFilterEnabled = settings.IncludeFilterEnabled;
            excludeFilterEnabled = settings.ExcludeFilterEnabled && !includeFilterEnabled;
            IncludeFilesFilter = settings.IncludeFilesFilter;
            IncludeFoldersFilter = settings.IncludeFoldersFilter;
            ExcludeFilesFilter = settings.ExcludeFilesFilter;
            ExcludeFoldersFilter = settings.ExcludeFoldersFilter;
        }

        public bool IncludeFilterEnabled
        {
            get { return includeFilterEnabled; }
            set
            {
                includeFilterEnabled = value;
                if (value) excludeFilterEnabled = false;
                OnPropertyChanged(string.Empty);
            }
        }

        public bool ExcludeFilterEnabled
        {
            get { return excludeFilterEnabled; }
            set
            {
                excludeFilterEnabled = value;
                if (value) includeFilterEnabled = false;
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Clearing it alone changes nothing: a list mode is chosen by turning that list on.
        /// </summary>
        public bool AllFiltersDisabled
        {
            get { return !includeFilterEnabled && !excludeFilterEnabled; }
            set
            {
                if (!value) return;
                includeFilterEnabled = false;
                excludeFilterEnabled = false;
                OnPropertyChanged(string.Empty);
            }
        }

        public string IncludeFilesFilter { get; set; }

        public string ExcludeFilesFilter { get; set; }

        public string IncludeFoldersFilter { get; set; }

        public string ExcludeFoldersFilter { get; set; }

        /// <summary>
        /// Any pattern list is accepted: the backup filter splits it at semicolons as it is.
        /// </summary>
        public bool IsValid
        {
            get { return true; }
        }

        public void Save()
        {
            settings.IncludeFilterEnabled = IncludeFilterEnabled;
            settings.ExcludeFilterEnabled = ExcludeFilterEnabled;
            settings.IncludeFilesFilter = IncludeFilesFilter;
            settings.IncludeFoldersFilter = IncludeFoldersFilter;
            settings.ExcludeFilesFilter = ExcludeFilesFilter;
            settings.ExcludeFoldersFilter = ExcludeFoldersFilter;
            settings.Save();
            var saved = Global.EventBus.Event<OptionsFilterSavedEvent>();
            saved.Raise(saved);
        }

        public void SetView(IView view)
        {
            this.view = view;
        }

        public IView GetView()
        {
            return view;
        }

        public string this[string columnName]
        {
            get { return null; }
        }

        public string Error
        {
            get { return null; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Dispose()
        {
        }
    }
}
