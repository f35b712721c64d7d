/*
 * Wraps a DriveInfo as a selectable list entry. It tracks whether the entry is selected, loads a
 * small closed-folder icon for the drive's root in the background, and formats a display label.
 */
using Operations;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.SharedEverywhere.Exstensions;
using VALSAFEN.UI.Shared.Infrastructure;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;

namespace PresentationLibW.ViewModel
{
    public class DriveInfoViewModel : ViewModelBase
    {
        private readonly DriveInfo _driveInfo;
        private bool _isSelected;
        private Icon _image;
        /// <summary>
        /// Static, so icon lookups from all drive entries run one at a time.
        /// </summary>
        private static readonly object _syncObject = new object();


        public DriveInfoViewModel(DriveInfo driveInfo)
        {
            _driveInfo = driveInfo;

            UpdateImage();
        }

        public DriveInfo Info => _driveInfo;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected)
                {
                    return;
                }

                _isSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }

        public Icon Image
        {
            get => _image;
            set
            {
                if (value == _image)
                {
                    return;
                }

                _image = value;
                OnPropertyChanged(() => Image);
            }
        }

        /// <summary>
        /// Called from the constructor, so Image stays null until the background task finishes. The
        /// icon is assigned on the UI thread so that the change notification is raised there.
        /// </summary>
        private void UpdateImage()
        {
           
            Task.Factory.StartNew(() =>
            {
                lock (_syncObject)
                {
                    Icon icon = DorbeVex.Client.Library.UI.Tools.Icons.IconFromFolder(_driveInfo.Name, DorbeVex.Client.Library.UI.Tools.Icons.FolderType.Closed, DorbeVex.Client.Library.UI.Tools.Icons.SystemIconSize.Small);
                    Caliburn.Micro.Execute.OnUIThread(() =>
                    {
                        Image = icon;
                    });
                }
            });
        }

        /// <summary>
        /// Falls back to the drive type when the volume label is null, and keeps the first two
        /// characters of the root name. For example, label "Data" with root "D:\" gives "Data
        /// (D:)".
        /// </summary>
        public override string ToString()
        {
            return $"{Info.VolumeLabel.IfNull(Info.DriveType.ToString())} ({Info.Name.Substring(0, 2)})";
        }
    }
}
