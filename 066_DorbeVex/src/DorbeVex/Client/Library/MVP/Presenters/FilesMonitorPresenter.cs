/*
 * Feeds file-level backup events into the shared monitor presenter. Each event updates the
 * monitor's current file entry. Progress then turns that entry into the status, file progress,
 * percentage and file name shown, and refreshes the totals.
 */
using System;
using VALSAFEN.SharedEverywhere;
using DorbeVex.ObraLio.Contracts;


namespace DorbeVex.Client.Library.MVP.Presenters
{
    class FilesMonitorPresenter : MonitorPresenterBase
	{
		public FilesMonitorPresenter(AgentMonitorPresenter mon)
			: base(mon)
		{}

        /// <summary>
        /// Only the name is used; length and status are ignored.
        /// </summary>
        public override void FileStarted(string name, long length, FileStatus status)
        {
            MonitoringFile currentFile = mon.currentFile;
            if (currentFile != null)
            {
                currentFile.File = name;
                Progress(currentFile);
            }
        }

		public override void FileStatusChanged(string fileName, FileStatus status)
		{
			MonitoringFile currentFile = mon.currentFile;
			if (currentFile != null)
			{
				currentFile.File = fileName;
				currentFile.Status = status;
				Progress(currentFile);
			}
		}

		protected internal override void BytesProcessed(long progress)
		{
		}

        protected internal override void Progress(MonitoringFile file)
		{
		    if (file != null)
		    {
                mon.FileStatusText = file.Status.Description();
		        // The percentage updates only when some bytes are counted; at zero the previous
		        // value stays. A transferring file is reset to zero first and so shows 0. Example:
		        // 1 of 3 bytes gives ceiling(33.33) = 34.
		        if (file.CurrentSize > 0)
                {
                    if (file.Status == FileStatus.Transfering)
                    {
                        file.CurrentSize = 0;
                    }

		            int percentage = (file.TotalSize != 0)
		                ? Convert.ToInt32(Math.Ceiling((decimal) 100*file.CurrentSize/(decimal) (file.TotalSize)))
		                : 0;
		            mon.ProgressCurrent = percentage > 100 ? 100 : percentage;
		        }
		        mon.FileProgressText = String.Format("{0}/{1}", file.CurrentSize.ToSizeString(), file.TotalSize.ToSizeString());
		        mon.CurrentFileText = file.File;
		    }
		    mon.UpdateTotalProgressAndLabel();
		}

		protected internal override void FileProcessed(string fileName, long fileLength)
		{
			if (!string.IsNullOrEmpty(fileName) && fileLength >= 0)
			{
				MonitoringFile currentFile = mon.currentFile;
				if (currentFile != null)
				{
					// Adds the length under the monitor's lock and calls the monitor's own
					// Progress, not this override, then refreshes the file counters.
					lock (mon.candy)
					{
                        currentFile.CurrentSize += fileLength;
						mon.Progress(currentFile);
						mon.UpdateFileCounters();
					}
				}
			}
		}
	}
}
