/*
 * Copies one file through CopyFileUtilities.CopyFile and lets other threads pause or cancel it
 * through flags read in the CopyFileEx progress callback. Each callback returns Cancel when the
 * cancel flag is set and sleeps while paused. It raises CopyProgress in kilobytes at most once per
 * interval. CopyFile blocks until the copy ends.
 */
using System;

namespace VSBackup
{
    public class NormalCopyFileProcess
    {
        private string _source;
        private string _destination;

        private int _raiseCopyProgressMilisecondInterval;

        /// <summary>
        /// MinValue makes the first callback always raise progress.
        /// </summary>
        private DateTime _lastRaiseEvent = DateTime.MinValue;

        /// <summary>
        /// Static, so it applies to every instance at once.
        /// </summary>
        public static bool OverrideExist = false;

        private bool _pause = false;
        private bool _cancel = false;

        public NormalCopyFileProcess(string source, string destination)
        {
            _source = source;
            _destination = destination;
            _raiseCopyProgressMilisecondInterval = 100;
        }

        public int RaiseCopyProgressMilisecondInterval
        {
            get { return _raiseCopyProgressMilisecondInterval; }
            set { _raiseCopyProgressMilisecondInterval = value; }
        }

        public void CopyFile()
        {
            _pause = false;
            _cancel = false;
            // Without OverrideExist an existing destination makes the copy fail; Restartable and
            // AllowDecryptedDestination are always set.
            CopyFileOptions option = 
                (OverrideExist ? CopyFileOptions.AllowDecryptedDestination | CopyFileOptions.Restartable : CopyFileOptions.AllowDecryptedDestination | CopyFileOptions.Restartable | CopyFileOptions.FailIfDestinationExists);
            CopyFileUtilities.CopyFile(_source, _destination, option, CopyFileCallbackMethod);
        }

        public void Pause()
        {
            _pause = true;
        }

        public void Resume()
        {
            _pause = false;
        }

        public void Cancel()
        {
            _cancel = true;
        }

        private CopyFileCallbackAction CopyFileCallbackMethod(
		long totalFileSize,	long totalBytesTransferred, long streamSize, long streamBytesTransferred, int streamNumber, 
		int callbackReason, IntPtr sourceFile, IntPtr destinationFile, IntPtr data)
        {
            while (true)
            {
                if (_cancel == true)
                {
                    return CopyFileCallbackAction.Cancel;
                }
                else
                {
                    break;
                }
            }
            // Holding here keeps CopyFileEx waiting inside the callback, which pauses the copy; a
            // cancel still ends it.
            while (_pause == true)
            {
                if (_cancel == true)
                {
                    return CopyFileCallbackAction.Cancel;
                }
                System.Threading.Thread.Sleep(100);
            }
            
			// With the default 100 ms, callbacks arriving sooner than 100 ms after the last raise
			// report nothing; e.g. 5,000,000 of 10,000,000 bytes is reported as 4882 of 9765 KB.
			if ((DateTime.Now - _lastRaiseEvent).TotalMilliseconds > _raiseCopyProgressMilisecondInterval)
			{
                // we should divide parameters because info about system requires Int32 parameter (not Int64)
                OnCopyProgress(_source, _destination, (int)(totalBytesTransferred/1024), (int)(totalFileSize/1024));
                // Taken after raising, so the interval counts from when the handlers return.
                _lastRaiseEvent = DateTime.Now;
			}

            return CopyFileCallbackAction.Continue;
        }

        public event CopyProgressEventHandler CopyProgress;
        protected void OnCopyProgress(string oldFileName, string newFileName, int transferredKB, int fileSizeKB)
        {
            if (CopyProgress != null)
            {
                CopyProgress(oldFileName, newFileName, transferredKB, fileSizeKB);
            }
        }
    }
}
