/*
 * Shows four filter rows (documents, images, music, video) and keeps them in step with a
 * MediaFiltersPresentationModel. The model's ScanCompleted and PresentationChanged events lead to
 * Reload, which moves to the UI thread and copies each category's scan flag, selection, file
 * count, size and extension list into its row. Checkbox clicks flow the other way: the handler
 * toggles that filter in the model and raises StateChanged with the model's combined CheckState.
 * Row handlers are detached during a reload so that setting FilterSelected from the model does not
 * run those handlers again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;

using DorbeVex.Common;
using System.Collections.Specialized;

namespace CalnoNo.TreeView.MediaFilters
{
    public partial class MediaFiltersControl : UserControl
    {
        /// <summary>
        /// Nested single-argument delegate used as the StateChanged event type; inside this class
        /// it hides System.Action&lt;T&gt;.
        /// </summary>
        public delegate void Action<T1>(T1 argument1);
        public event Action<CheckState> StateChanged;

        /// <summary>
        /// Raises StateChanged with the given state; with no subscribers the event is null and
        /// nothing happens.
        /// </summary>
        public void StateChangedNotify(CheckState state)
        {
            if (StateChanged != null)
            {
                StateChanged(state);
            } 
        }

        private MediaFiltersPresentationModel prModel;

        public CheckState FiltersState
        {
            get
            {
                return prModel.FiltersState;
            }
        }

        /// <summary>
        /// True for both Checked and Indeterminate, so a single selected filter is enough.
        /// </summary>
        public bool IsFiltersSelected
        {
            get
            {
                return prModel.FiltersState != CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Callers are notified right after the model changes, because the rows themselves are only
        /// refreshed when the model raises PresentationChanged.
        /// </summary>
        public void SelectAllFilters()
        {
            prModel.SelectAllFilters();
            StateChangedNotify(prModel.FiltersState);
        }

        public void UnselectAllFilters()
        {
            prModel.UnselectAllFilters();
            StateChangedNotify(prModel.FiltersState);
        }

        public bool IsScanning
        {
            get
            {
                return prModel.IsScanning;
            }
        }

        public List<MediaFilterType> SelectedMediaFilters
        {
            get
            {
                return prModel.SelectedMediaFilters;
            }
        }

        public Dictionary<MediaFilterType, MediaFilterDescriptor> Filters 
        {
            get
            {
                return prModel.Filters;
            }
        }

        /// <summary>
        /// Maps each filter type to its row; filled by InitFilterControlsDict in the parameterless
        /// constructor, or left empty by the model constructor.
        /// </summary>
        private Dictionary<MediaFilterType, IMediaFilterControl> _fitlerControls;
        
        public Dictionary<MediaFilterType, IMediaFilterControl> FilterControls
        {
            get
            {
                return _fitlerControls;
            }
        }

        public MediaFiltersControl()
        {
            // Must run first, because the dictionary and SetupQuestionMark both use the row
            // controls it creates.
            InitializeComponent();

			// Images are assigned only at run time, so the designer can render the control without
			// loading resources.
			if ( !DesignerDetector.IsComponentInDesignMode( this ) )
            {
                BackgroundImage = ImageResource.GlobalFiltersFrame;
                VideoFilterControl.FilterImage = ImageResource.GlobalFiltersVideoIcon;
                DocumentsFilterControl.FilterImage = ImageResource.GlobalFiltersDocumentsIcon;
                ImagesFilterControl.FilterImage = ImageResource.GlobalFiltersImagesIcon;
                MusicFilterControl.FilterImage = ImageResource.GlobalFiltersMusicIcon;
                VideoFilterControl.FilterImage = ImageResource.GlobalFiltersVideoIcon;
            }
            InitFilterControlsDict();
            SetupQuestionMark();

            // The model is created after the rows exist and before Load, where ReloadDataFromModel
            // first reads from it.
            prModel = new MediaFiltersPresentationModel();
            prModel.ScanCompleted += prModel_ScanCompleted;
            prModel.PresentationChanged += prModel_PresentationChanged;
        }

        /// <summary>
        /// Takes an existing model and rejects null; this overload fills no rows and subscribes to
        /// no model events.
        /// </summary>
        public MediaFiltersControl(MediaFiltersPresentationModel model)
        {
            Guard.AgainstNull(model, "model");

            prModel = model;
            _fitlerControls = new Dictionary<MediaFilterType, IMediaFilterControl>();
        }

        private void InitFilterControlsDict()
        {
            _fitlerControls = new Dictionary<MediaFilterType, IMediaFilterControl>();
            _fitlerControls.Add(MediaFilterType.Documents, DocumentsFilterControl);
            _fitlerControls.Add(MediaFilterType.Images, ImagesFilterControl);
            _fitlerControls.Add(MediaFilterType.Music, MusicFilterControl);
            _fitlerControls.Add(MediaFilterType.Video, VideoFilterControl);
        }

        public void LoadDefaults()
        {
            prModel.LoadDefaults();
            ReloadDataFromModel();
        }

        void prModel_PresentationChanged(object sender, EventArgs e)
        {
            Reload();
        }

        void prModel_ScanCompleted(object sender, MediaFilterType filter)
        {
            Reload();
        }

        private void Reload()
        {
            // Model events may be raised on another thread. If a handle does not exist yet, the
            // update is dropped; Invoke blocks until the UI thread has finished the reload.
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    Invoke(new MethodInvoker(ReloadDataFromModel));
                }
            }
            else
            {
                ReloadDataFromModel();
            }
        }

        private void ReloadDataFromModel()
        {
            // The designer has already attached each row handler once. Removing and re-adding the
            // handlers here leaves exactly one subscription per row after every reload.
            UnsignFromCheckStateChangedEvents();

            ReloadFilterControlData(DocumentsFilterControl, MediaFilterType.Documents);
            ReloadFilterControlData(ImagesFilterControl, MediaFilterType.Images);
            ReloadFilterControlData(MusicFilterControl, MediaFilterType.Music);
            ReloadFilterControlData(VideoFilterControl, MediaFilterType.Video);

            SignFromCheckStateChangedEvents();
        }

        // Changing of CheckState could lead to DataChanged Event firing. This is not desirable.  
        private void SignFromCheckStateChangedEvents()
        {
            VideoFilterControl.FilterCheckedChanged += VideoFilterControl_FilterCheckedChanged;
            MusicFilterControl.FilterCheckedChanged += MusicFilterControl_FilterCheckedChanged;
            DocumentsFilterControl.FilterCheckedChanged += DocumentsFilterControl_FilterCheckedChanged;
            ImagesFilterControl.FilterCheckedChanged += ImagesFilterControl_FilterCheckedChanged;
        }

        private void UnsignFromCheckStateChangedEvents()
        {
            VideoFilterControl.FilterCheckedChanged -= VideoFilterControl_FilterCheckedChanged;
            MusicFilterControl.FilterCheckedChanged -= MusicFilterControl_FilterCheckedChanged;
            DocumentsFilterControl.FilterCheckedChanged -= DocumentsFilterControl_FilterCheckedChanged;
            ImagesFilterControl.FilterCheckedChanged -= ImagesFilterControl_FilterCheckedChanged;
        }

        private void ReloadFilterControlData(IMediaFilterControl control, MediaFilterType filterType)
        {
            // Reads the dictionary indexer three times; a filter type missing from the model would
            // throw KeyNotFoundException.
            control.InProgress = prModel.Filters[filterType].ScanInProgress;
            control.FilterSelected = prModel.Filters[filterType].FilterSelected;

            Media filterMedia = prModel.Filters[filterType].ScanResults;
            control.FilesCount = filterMedia.FilesCount;
            control.FilesSize = filterMedia.TotalFileSizeInUnits;
            control.FiltersExtensions = GetFilesExtensions(filterMedia);
        }

        /// <summary>
        /// Joins the filter's extensions into a pattern list with "; " between entries and nothing
        /// after the last one, e.g. {"doc","txt"} gives "*.doc; *.txt". An empty array gives an
        /// empty string.
        /// </summary>
        private static string GetFilesExtensions(Media scanResults)
        {
            StringBuilder extensions = new StringBuilder();
            for (int i = 0; i < scanResults.Filter.Extensions.Length; i++)
            {
                if (i != scanResults.Filter.Extensions.Length - 1)
                {
                    extensions.AppendFormat("*.{0}; ", scanResults.Filter.Extensions[i]);
                }
                else
                {
                    extensions.AppendFormat("*.{0}", scanResults.Filter.Extensions[i]);
                }
            }
            return extensions.ToString();
        }

        /// <summary>
        /// Toggles the Documents filter in the model, then reports the model's recomputed aggregate
        /// state rather than this row's own state.
        /// </summary>
        private void DocumentsFilterControl_FilterCheckedChanged(object sender, EventArgs e)
        {
            prModel.ChangeFilterState(MediaFilterType.Documents);
            StateChangedNotify(prModel.FiltersState);
        }

        private void ImagesFilterControl_FilterCheckedChanged(object sender, EventArgs e)
        {
            prModel.ChangeFilterState(MediaFilterType.Images);
            StateChangedNotify(prModel.FiltersState);
        }

        private void MusicFilterControl_FilterCheckedChanged(object sender, EventArgs e)
        {
            prModel.ChangeFilterState(MediaFilterType.Music);
            StateChangedNotify(prModel.FiltersState);
        }

        private void VideoFilterControl_FilterCheckedChanged(object sender, EventArgs e)
        {
            prModel.ChangeFilterState(MediaFilterType.Video);
            StateChangedNotify(prModel.FiltersState);
        }

        /// <summary>
        /// Delegates to the model, passing the protected file and directory lists so the model can
        /// compute the scanned size in bytes.
        /// </summary>
        public long GetFilteredSize( StringCollection protectedFiles, StringCollection protectedDirs )
        {
            return prModel.GetScannedSizeInBytes( protectedFiles, protectedDirs );
        }

        /// <summary>
        /// Shifts each row's question mark from the designer value of 109, giving 143 for
        /// Documents, 117 for Images, 104 for Music and 105 for Video. It relies on
        /// InitializeComponent having set the base value, and running it twice would shift the
        /// marks again.
        /// </summary>
        private void SetupQuestionMark()
        {
            DocumentsFilterControl.QuestionMarkXLocation += 34;
            ImagesFilterControl.QuestionMarkXLocation += 8;
            MusicFilterControl.QuestionMarkXLocation -= 5;
            VideoFilterControl.QuestionMarkXLocation -= 4;
        }

        /// <summary>
        /// The first fill of the rows happens here rather than in the constructor. Subscribers also
        /// receive the initial aggregate state at this point.
        /// </summary>
        private void MediaFiltersControl_Load(object sender, EventArgs e)
        {
            ReloadDataFromModel();
            StateChangedNotify(prModel.FiltersState);
        }
    }
}
