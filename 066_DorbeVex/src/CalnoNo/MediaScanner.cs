/*
 * Scans every drive the settings return, first registering the drive with each media item, then
 * scanning it with their filters.
 */
using System;
using System.Collections.Generic;
using DorbeVex.Common;
using DorbeVex.Library.FileSystem.SmartScanner;

namespace CalnoNo
{
    public class MediaScanner
    {
        private readonly ScanSettings settings;

        public MediaScanner(ScanSettings settings)
        {
            Guard.AgainstNull(settings, "settings");

            this.settings = settings;
        }

        public void ScanFor(List<Media> mediascape)
        {
            Guard.AgainstNull(mediascape, "mediaFilters");

            // An empty list returns here, before GetDrives is ever called.
            if (mediascape.Count == 0) return;

            foreach (Drive drive in settings.GetDrives())
            {
                //tell each media about the drive being scanned
                mediascape.ForEach(media => media.AddDrive(drive));
                
                // The filter list is rebuilt for each drive, in the same order as the media.
                drive.Scan(settings, mediascape.ConvertAll(media=>media.Filter));
            }
        }

        public ScanSettings Settings { get { return settings; } }
    }
}
