/*
 * Copies one file, using a direct copy or, when the source cannot be opened for reading, a copy
 * taken from a volume snapshot. Copy clears the pause and cancel flags and then takes one of two
 * paths. One is NormalCopy, which wraps a NormalCopyFileProcess. The other is VscsCopy, which
 * requires a local drive and builds a Snapshot to copy from. Pause and Resume may come from
 * another thread; they set the flags polled on the snapshot path and forward to the current inner
 * copy and snapshot, while Cancel forwards only to the inner copy. The lock on this instance
 * guards the swap of those inner objects, and progress from both paths is relayed through
 * OnCopyProgress.
 */
using System;
using DorbeVex.Common;

namespace VSBackup
{
    /// <summary>
    /// Process copying one file.
    /// </summary>
    public partial class CopyFileProcess
    {
        public string OldFileName
        {
            get { return _oldFileName; }
        }
        public string NewFileName
        {
            get { return _newFileName; }
        }

        public event CopyProgressEventHandler OnCopyProgress;

        private string _oldFileName = string.Empty;
        private string _newFileName = string.Empty;
        private bool _pause = false;
        private bool _cancel = false;

        /// <summary>
        /// Non-null only while a direct copy runs, so Pause, Resume and Cancel reach it only in
        /// that window; assigned and cleared under lock(this).
        /// </summary>
        private NormalCopyFileProcess _normalCopyFileProcess;
        
        /// <summary>
        /// Actual for VSCS
        /// </summary>
        private Snapshot _snapShot;

        public CopyFileProcess(string oldFileName, string newFileName) 
        {
            _oldFileName = oldFileName;
            _newFileName = newFileName;
        }
        
        /// <summary>
        /// Detects whether to use VSCS. Choose one of possible procedures.
        /// </summary>
        public CopyResult Copy()
        {
            // Both flags are cleared on each call, so a Pause or Cancel issued before Copy starts
            // does not carry into this run.
            _pause = false;
            _cancel = false;

            // A source that fails to open for reading goes to the snapshot path; any IOException
            // on open counts as locked.
            if (FileStateDetector.IsFileLocked(_oldFileName))
            {
                // Can only be true if Cancel ran on another thread after the reset above.
                if (_cancel)
                {
                    return CopyResult.Cancelled;
                }
                // Throws for a non-local drive, or for a snapshot failure not caused by cancel;
                // both propagate to the caller.
                VscsCopy();

                // The snapshot path returns quietly when cancelled, so this flag is the only sign
                // that the copy did not finish.
                if (_cancel)
                {
                    return CopyResult.Cancelled;
                }
                return CopyResult.SuccessVscs;

            }
            else
            {
                // NormalCopy catches its own exceptions and returns false; a failure not caused by
                // cancel is raised to the caller, as on the snapshot path.
                bool copied = NormalCopy();

                // A cancelled CopyFileEx also fails and makes NormalCopy return false, so the flag
                // is checked first to report Cancelled instead of throwing.
                if (_cancel)
                {
                    return CopyResult.Cancelled;
                }
                if (!copied)
                {
                    throw new System.ApplicationException("Copying file " + _oldFileName + " to " + _newFileName + " failed.");
                }
                return CopyResult.Success;	
            }
        }

        public void Cancel()
        {
            // Set before taking the lock so the snapshot path's polling loops see it even when no
            // inner copy exists.
            _cancel = true;
            // The lock keeps the copy thread from nulling the inner process between the check and
            // the call.
            lock (this)
            {
                if (_normalCopyFileProcess != null)
                {
                    _normalCopyFileProcess.Cancel();
                }
            }
        }

        public void Pause()
        {
            // Also read by the wait loops on the snapshot path.
            _pause = true;
            lock (this)
            {
                if (_normalCopyFileProcess != null)
                {
                    _normalCopyFileProcess.Pause();
                }
                if (_snapShot != null)
                {
                    _snapShot.Pause();
                }
            }
        }

        public void Resume()
        {
            _pause = false;
            lock (this)
            {
                if (_normalCopyFileProcess != null)
                {
                    _normalCopyFileProcess.Resume();
                }
                if (_snapShot != null)
                {
                    _snapShot.Resume();
                }
            }

        }

        /// <summary>
        /// Normal file copying without locked file support
        /// </summary>
        private void NormalCopy(string oldFileName, string newNameName)
        {
            // Assigned under the lock so Pause, Resume or Cancel on another thread see either null
            // or a complete instance.
            lock (this)
            {
                _normalCopyFileProcess = new NormalCopyFileProcess(oldFileName, newNameName);
            }

            _normalCopyFileProcess.CopyProgress += new CopyProgressEventHandler(OnCopyProgressInternal);
            // Blocks until CopyFileEx finishes or throws; progress arrives through
            // OnCopyProgressInternal meanwhile.
            _normalCopyFileProcess.CopyFile();
            _normalCopyFileProcess.CopyProgress -= new CopyProgressEventHandler(OnCopyProgressInternal);
            
            lock (this)
            {
                // Cleared so later Pause, Resume or Cancel calls no longer reach a finished copy.
                _normalCopyFileProcess = null;
            }
        }

        /// <summary>
        /// Any exception from the copy, including the IOException raised for a failed or cancelled
        /// CopyFileEx, is logged and turned into false.
        /// </summary>
        private bool NormalCopy()
        {
            try
            {
                NormalCopy(_oldFileName, _newFileName);
				return true;
            }
            catch (System.IO.IOException e)
            {
                SysLog.Info("The process cannot access the file \"{0}\" because it is being used by another process. OR ANOTHER IOException.", _oldFileName);
                SysLog.Error(e, "NormalCopy == false");
                return false;
            }
            catch (System.Exception e)
            {
                SysLog.Error(e, "NormalCopy == false");
                return false;
            }
        }

        private void VscsCopy()
        {       
            // Example: "C:\data\a.txt" gives "C:", the form that IsFileLocal matches against drive
            // IDs.
            string deviceName = FileStateDetector.GetDeviceName(_oldFileName);

            if (!FileStateDetector.IsFileLocal(deviceName))
            {
                
                throw new System.ApplicationException("Drive " + deviceName + " is not local! Only local locked files are able to backup.");
            }

            // Only versions classified as Vista take the Vista path; XP, Server 2003 and
            // unrecognized versions all take the XP path.
            if (OSDetector.IsVista)
            {
                VscsCopyVista();
            }
            else
            {
                VscsCopyXP();
            }
        }

        private void VscsCopyXP()
        {
            // Works as a single cancel check: the loop either returns or breaks on its first pass.
            while (true)
            {
                if (_cancel == true)
                {
                    return;
                }
                else
                {
                    break;
                }
            }
            // While paused, polls every 100 ms and returns early if cancelled.
            while (_pause == true)
            {
                if (_cancel == true)
                {
                    return;
                }
                System.Threading.Thread.Sleep(100);
            }
            

            string deviceName = FileStateDetector.GetDeviceName(_oldFileName);
            // Path without the drive, e.g. "C:\data\a.txt" minus "C:" gives "\data\a.txt", later
            // appended to the snapshot's device name.
            string fileRead = _oldFileName.Substring(deviceName.Length, (_oldFileName.Length - deviceName.Length));

			lock (this)
			{
				_snapShot = new Snapshot();
			}

            try
            {
                _snapShot.OnCreateProgress += new SnapshotCreateProgressEventHandler(OnSnapshotCreateProgress);
                // Snapshots the whole volume from its root, e.g. "C:\".
                _snapShot.MakeNewSnapshot(deviceName + "\\");
                _snapShot.OnCreateProgress -= new SnapshotCreateProgressEventHandler(OnSnapshotCreateProgress);

                while (true)
                {
                    if (_cancel == true)
                    {
                        return;
                    }
                    else
                    {
                        break;
                    }
                }
                while (_pause == true)
                {
                    if (_cancel == true)
                    {
                        return;
                    }
                    System.Threading.Thread.Sleep(100);
                }

                // Reads the same relative path under the snapshot's device name, so the locked
                // original is never opened.
                NormalCopy(_snapShot.DeviceName + fileRead, _newFileName);
            }
            catch (System.Exception)
            {
                // An exception raised while cancelling is swallowed; Copy then reports Cancelled
                // from the flag.
                if (_cancel == true)
                {
                    return;
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Runs on every exit from the try, including the cancel returns, so a created
                // snapshot is deleted.
                _snapShot.Delete();
				lock (this)
				{	
					_snapShot = null;
				}
            }
        }

        /// <summary>
        /// Used to raise progress events.
        /// Does not clarify current stage. Should be used only for XP version
        /// </summary>
        private void OnSnapshotCreateProgress(string volume, int x)
        {
            // fileSize = -1 means that progress is at snapshot creation stage
            if (OnCopyProgress != null)
            {
                // The volume and progress arguments are ignored; listeners get 0 transferred and
                // -1 as size for every creation step.
                OnCopyProgress(_oldFileName, _newFileName, 0, -1);
            }
        }

        private void OnCopyProgressVista(string fileName, int totalTransferredKB, int totalFileSizeKB)
        {
            if (OnCopyProgress != null)
            {
                // The reported file name is dropped in favour of this process's own source and
                // destination names.
                OnCopyProgress(_oldFileName, _newFileName, totalTransferredKB, totalFileSizeKB);
            }
        }

        #region Events
        protected void OnCopyProgressInternal(string oldFileName, string newFileName, int totalTransferredKB, int totalFileSizeKB)
        {
            if (OnCopyProgress != null)
            {
                // Passes the inner copy's names through, so on the snapshot path listeners see the
                // snapshot source path rather than OldFileName.
                OnCopyProgress(oldFileName, newFileName, totalTransferredKB, totalFileSizeKB);
            }
        }
        #endregion
    }
}
