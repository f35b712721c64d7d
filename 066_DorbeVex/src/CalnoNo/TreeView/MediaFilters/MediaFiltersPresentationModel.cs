using System;
using DorbeVex.Library.FileSystem.SmartScanner;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using CalnoNo.Domain;
using CalnoNo.TreeView;
using DorbeVex.Common;
using DorbeVex.Library.Repositories;
using DorbeVex.Common.Settings;
using CalnoNo.TordeTro;
using System.Windows.Forms;

namespace CalnoNo.TreeView.MediaFilters
{
	/// <summary>
	/// The presentation model for the media file control.<br/>
	/// <see cref="MediaFilesControl"/>
	/// </summary>
	public class MediaFiltersPresentationModel
	{
		private readonly Dictionary<MediaFilterType, MediaFilterDescriptor> _mediaFilters;

		public event ScanResultsEventHandler ScanCompleted;		
		public event EventHandler PresentationChanged;
        public event DataPreparedEventHandler DataPrepared;

        public Dictionary<MediaFilterType, MediaFilterDescriptor> Filters
        {
            get { return _mediaFilters; }
        }
        
        private bool _isLoaded;

        private List<MediaFilterType> _selectedFilters;

		/// <summary>
		/// Constructor.
		/// </summary>
		public MediaFiltersPresentationModel()
		{
			_mediaFilters = new Dictionary<MediaFilterType, MediaFilterDescriptor>();
            _isLoaded = false;
		}

        /// <summary>
        /// Raises the <see cref="PresentationChanged"/> event.
        /// </summary>
        private void OnPresentationChanged()
        {
            if (PresentationChanged != null)
            {
                PresentationChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Load the data required to display the control initially.
        /// </summary>
        public void LoadDefaults()
        {
            // InitFilters adds the four keys with Dictionary.Add, which throws on a duplicate key,
            // so it must run only once per instance; LoadSelectedFilters runs on every call.
            if (!_isLoaded)
            {
                InitFilters();
                _isLoaded = true;
            }

            LoadSelectedFilters();
        }

        /// <summary>
        /// Initialize empty filters.
        /// </summary>
        internal void InitFilters()
        {
            // Each GetSetupMedia call fetches the full predefined filter table from the web
            // service again, so this costs four round trips.
            _mediaFilters.Add(MediaFilterType.Documents, new MediaFilterDescriptor(GetSetupMedia(GlobalFilters.DocumentsFilterCode)));
            _mediaFilters.Add(MediaFilterType.Images, new MediaFilterDescriptor(GetSetupMedia(GlobalFilters.ImagesFilterCode)));
            _mediaFilters.Add(MediaFilterType.Music, new MediaFilterDescriptor(GetSetupMedia(GlobalFilters.MusicFilterCode)));
            _mediaFilters.Add(MediaFilterType.Video, new MediaFilterDescriptor(GetSetupMedia(GlobalFilters.VideoFilterCode)));
        }

        /// <summary>
        /// Get the preset media configuration for specific file type category.
        /// </summary>
        /// <param name="mediaFilterName">Default media file category name.</param>
        /// <returns>The <see cref="Media"/> object per a default media file category name.</returns>
        private static Media GetSetupMedia(string mediaFilterName)
        {
            string[] extensions = GetPredefinedExtensions(mediaFilterName);

            return new Media(mediaFilterName, extensions);
        }

        /// <summary>
        /// Get the pre-configured extensions with a media filter.
        /// </summary>
        /// <param name="mediaFilterName">Media filter name.</param>
        /// <returns>Array of extensions.</returns>
        private static string[] GetPredefinedExtensions(string mediaFilterName)
        {
            DorbeVex.Library.WSClientService.NameValuePair[][] predefinedGlobalFilters;
            WS.GetClientService().GetAllPredefinedFilters(out predefinedGlobalFilters);

            string[] predefinedExtentions = null;
            // Each entry is taken as a pair: index 0 holds the category name and index 1 its comma
            // separated extensions, for example "a,b,c" gives three elements. If several entries
            // share a name, the last one wins; if none matches, null is returned.
            foreach (DorbeVex.Library.WSClientService.NameValuePair[] predefinedFilters in predefinedGlobalFilters)
            {
                if (predefinedFilters[0].Value == mediaFilterName)
                {
                    // Split keeps empty elements and whitespace, so ",a" yields an empty first
                    // extension.
                    predefinedExtentions = predefinedFilters[1].Value.Split(new char[] { ',' });    
                }
            }
            return predefinedExtentions;
        }

        /// <summary>
        /// Load the media filters selected by the user.
        /// </summary>
        internal void LoadSelectedFilters()
        {
            _selectedFilters = ProtectListsService.LoadSelectedMediaFilters(Global.Account.Login);

            foreach (MediaFilterType filter in _selectedFilters)
            {
                if (!Filters[filter].FilterSelected)
                {
                    ChangeFilterState(filter);
                }
            }
        }

        public bool FiltersSelected()
        {
            // Reads the stored selection again instead of _selectedFilters, so it reflects what is
            // saved, not the in-memory state.
            List<MediaFilterType> selectedFilters = ProtectListsService.LoadSelectedMediaFilters(Global.Account.Login);
            return (selectedFilters.Count != 0);
        }

        
        #region Properties
        /// <summary>
        /// Gets the selected media filters.
        /// </summary>
        /// <value>The selected media filters.</value>
        public List<MediaFilterType> SelectedMediaFilters
        {
            // Returns a new list each call; changing it does not change the filters.
            get{return new List<MediaFilterType>(GetSelectedMediaFilters());}
        }

        /// <summary>
        /// Gets the selected media filters.
        /// </summary>
        /// <value>The selected media filters.</value>
        private IEnumerable<MediaFilterType> GetSelectedMediaFilters()
        {
            foreach (KeyValuePair<MediaFilterType, MediaFilterDescriptor> filter in Filters)
            {
                if (filter.Value.FilterSelected)
                {
                    yield return filter.Key;
                }
            }
        }

        /// <summary>
        /// Gets the filters state.
        /// </summary>
        /// <value>The filters state.</value>
        public CheckState FiltersState
        {
            get
            {
                int checkedCount = 0;
                int uncheckedCount = 0;
                foreach (KeyValuePair<MediaFilterType, MediaFilterDescriptor> filter in Filters)
                {
                    if(filter.Value.FilterSelected)
                    {
                        checkedCount++;
                    }
                    else
                    {
                        uncheckedCount++;
                    }
                }
                // With no filters, both counts are zero and equal Count, so the result is Checked.
                if (Filters.Count == checkedCount)
                {
                    return CheckState.Checked;
                }
                if (Filters.Count == uncheckedCount)
                {
                    return CheckState.Unchecked;
                }
                return CheckState.Indeterminate;
            }
        }

        /// <summary>
        /// Selects all filters.
        /// </summary>
        public void SelectAllFilters()
        {
            ChangeAllFilters(true);
        }

        /// <summary>
        /// Unselects all filters.
        /// </summary>
        public void UnselectAllFilters()
        {
            ChangeAllFilters(false);
        }

        /// <summary>
        /// Changes all filters.
        /// </summary>
        /// <param name="state">if set to <c>true</c> [state].</param>
        internal void ChangeAllFilters(bool state)
        {
            bool anyChange = false;
            foreach (KeyValuePair<MediaFilterType, MediaFilterDescriptor> filter in Filters)
            {
                // Only filters whose state differs are toggled, since ChangeFilterState flips
                // state instead of setting it.
                if (filter.Value.FilterSelected != state)
                {
                    ChangeFilterState(filter.Key);
                    anyChange = true;
                }
            }
            // ChangeFilterState has already raised PresentationChanged for each filter; this
            // raises it once more after the batch.
            if (anyChange)
            {
                OnPresentationChanged();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is scanning.
        /// </summary>
        /// <value><c>true</c> if this instance is scanning; otherwise, <c>false</c>.</value>
        public bool IsScanning
        {
            get
            {
                bool result = false;

                foreach (KeyValuePair<MediaFilterType, MediaFilterDescriptor> filter in Filters)
                {
                    if (filter.Value.ScanInProgress)
                    {
                        result = true;
                        break;
                    }
                }
                return result;
            }
        }
        #endregion

        #region Public and change events
        
        /// <summary>
        /// Changes the state of the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        public void ChangeFilterState(MediaFilterType filter)
        {
            // Acts as a toggle: an unselected filter starts a scan, a selected one is cancelled
            // and its results dropped. LoadSelectedFilters toggles only filters that are still
            // unselected, so already selected filters stay selected.
            if (!Filters[filter].FilterSelected)
                StartScan(filter);
            else
                CancelFilter(filter);

            OnPresentationChanged();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts the scan.
        /// </summary>
        /// <param name="filter">The filter.</param>
        internal void StartScan(MediaFilterType filter)
        {
            // Guards against starting a second scan thread for a filter that is already selected.
            if (Filters[filter].FilterSelected)
            {
                return;
            }
            
            Filters[filter].ScanThread = new Thread(RunScan);
            try
            {
                Filters[filter].ScanThread.Start(filter);
                // The flags are set only after Start succeeds; if the thread cannot start, the
                // filter stays unselected and the failure is only logged.
                Filters[filter].FilterSelected = true;
                Filters[filter].ScanInProgress = true;
            }
            catch (Exception ex)
            {
                SysLog.LogError(ex, string.Format("Unable to start scan by selected media filter:{0}", filter));
            }
        }
        /// <summary>
        /// Runs the scan.
        /// </summary>
        /// <param name="filter">The filter.</param>
        internal void RunScan(object objFilter)
        {
            MediaFilterType filter = (MediaFilterType)objFilter;

            // The scanner fills the ScanResults instance that exists at this moment;
            // ClearScanResults swaps in a new instance, so results of an aborted scan do not reach
            // the new one.
            List<Media> media = new List<Media> { _mediaFilters[filter].ScanResults };

            MediaScanner mediaScanner = new MediaScanner (GetScanSettingsWithExcludedPaths());
            mediaScanner.ScanFor(media);
            // ScanInProgress is cleared before the event is raised so that IsScanning inside the
            // handler no longer counts this filter, and DataPrepared can fire once the last
            // running scan reports.
            Filters[filter].ScanInProgress = false;
            // Runs on the scan thread, so handlers of ScanCompleted run there too and must marshal
            // any UI work themselves. A scan that finishes before PrepareGlobalFilterData has
            // subscribed raises no event.
            ScanResultsEventHandler handler = ScanCompleted;
            if (handler != null)
            {
                handler(this, filter);
            }

            SysLog.Trace("Scan complete for {0} filter", filter);
        }

        /// <summary>
        /// Cancels the filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        internal void CancelFilter(MediaFilterType filter)
        {
            // clean the scan results, so next time it will not use the last ones
            if (Filters[filter].ScanThread != null && Filters[filter].ScanThread.IsAlive)
            {
                // Thread.Abort stops the scan wherever it is, so the ScanCompleted handler does
                // not run for a cancelled scan and nothing is saved for it.
                Filters[filter].ScanThread.Abort();
            }
            Filters[filter].FilterSelected = false;
            Filters[filter].ScanInProgress = false;
            ClearScanResults(filter);
            OnPresentationChanged();
        }
        
        private void ClearScanResults(MediaFilterType filters)
        {
            Media scanResults = Filters[filters].ScanResults;
            Filters[filters].ScanResults = new Media (scanResults.Name, scanResults.Filter);
        }

        /// <summary>
        /// Presents the global filter data.
        /// </summary>
        public void PrepareGlobalFilterData()
        {
            // Each call adds another subscription, so calling it twice makes each completed scan
            // save the protect lists twice.
            ScanCompleted += MediaFiltersPresentationModel_ScanCompleted;
        }

        void MediaFiltersPresentationModel_ScanCompleted(object sender, MediaFilterType filter)
        {
            string username = Global.Account.Login;
            StringCollection explicitFilesCollection = ProtectListsService.GetProtectFiles(username);
            StringCollection explicitFoldersCollection = ProtectListsService.GetProtectFolders(username);

            SysLog.Trace("Scan complete {0} files found for {1} filter", Filters[filter].ScanResults.FilesCount, filter);
            //exclude files with protection parameters - explicitly selected files/folders
            foreach (string file in explicitFilesCollection)
            {
                Filters[filter].ScanResults.Remove(file);
            }
            foreach (string folder in explicitFoldersCollection)
            {
                Filters[filter].ScanResults.Remove(folder);
            }

            ProtectManager protectMngr = new ProtectManager();
            foreach (Node node in Filters[filter].ScanResults.Files)
            {
                protectMngr.AddProtectFile(node.Path);
            }
            SysLog.Trace("{0} files for {1} filter added to protect", protectMngr.SortedProtectedFiles.Count, filter);
            // The enum value is stored as the filter's key, so reordering MediaFilterType changes
            // which saved list each category maps to.
            ProtectListsService.SaveFilterProtectLists(username, protectMngr, (int)filter);

            // Can fire again each time the last remaining scan finishes, including after later
            // reselections.
            if (!IsScanning && this.DataPrepared!= null)
            {
                this.DataPrepared();
            }
        }

        /// <summary>
        /// Gets the bytes scanned size after exclude explicit files/folders.
        /// </summary>
        public long GetScannedSizeInBytes(StringCollection explicitlyProtectedFiles, StringCollection explicitlyProtectedFolders)
        {
            long totalSize = 0;
            // For each category, sizes of files the user selected explicitly are subtracted, since
            // those are counted elsewhere. A file matching both lists, or several folder prefixes,
            // is subtracted more than once.
            foreach (KeyValuePair<MediaFilterType, MediaFilterDescriptor> pair in Filters)
            {
                totalSize += pair.Value.ScanResults.TotalFileSize;
                foreach (string path in explicitlyProtectedFiles)
                {
                    foreach (Node node in pair.Value.ScanResults.Files)
                    {
                        if (node.Path == path)
                        {
                            totalSize -= node.Size;
                        }
                    }
                }
                foreach (string path in explicitlyProtectedFolders)
                {
                    foreach (Node node in pair.Value.ScanResults.Files)
                    {
                        // StartsWith is a plain, case-sensitive ordinal prefix test, so a folder
                        // "C:\A" also matches "C:\AB\x.doc".
                        if (node.Path.StartsWith(path))
                        {
                            totalSize -= node.Size;
                        }
                    }
                }
            }
            return totalSize;
        }

        private ScanSettings GetScanSettingsWithExcludedPaths()
        {
            ScanSettings result = new ScanSettings();
            string[] excludedPaths = GlobalFilterRepository.GetGlobalFilterExclusions();
            result.ExcludeDirectory(excludedPaths);
            // String.Join throws if the repository returns null.
            SysLog.Trace("Exluded paths from scanner: " + String.Join(", ", excludedPaths));
            return result;
        }

        #endregion
    }
}
