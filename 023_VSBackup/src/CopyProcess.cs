/*
 * Runs a batch of file copies, each wrapped in a CopyFileProcess, and reports them through start,
 * progress, complete and error events. CopyFile and CopyFiles validate the names, fill the copy
 * list and start one copy thread; CopyFileSynch runs the same loop on the caller's thread. The
 * list is a Hashtable keyed by source plus destination name and locked while it changes. The
 * thread walks it and records the current item so Cancel, Pause and Resume can reach it, then
 * empties it when done. Pausing combines a ManualResetEvent, which holds the thread between files,
 * with the pause of the file in progress.
 */
using System;
using System.Threading;
using System.Collections;
using System.IO;
using DorbeVex.Common;

namespace VSBackup 
{

    public class CopyProcess
    {
        /// <summary>
        /// True only while a started copy thread is running; a synchronous run through
        /// CopyFileSynch does not count.
        /// </summary>
        public bool IsActive
        {
            get 
            {
                bool isActive;
                lock (this)
                {
                    isActive = ((_copyThread != null) && (_copyThread.IsAlive));
                }
                return isActive;
            }
        }
        
        private Thread _copyThread;
        // Reset by Pause and set by Resume; the copy thread waits on it before each file.
        private ManualResetEvent _resumed = new ManualResetEvent(true);
        /// <summary>
        /// Key is the two names joined, e.g. "C:\a.txt" and "D:\b.txt" give "C:\a.txtD:\b.txt", so
        /// an identical pair is queued once.
        /// </summary>
        private Hashtable _copyFileProcesses = new Hashtable();
        /// <summary>
        /// Written by the copy thread under the list lock and read by Cancel, Pause and Resume.
        /// </summary>
        private CopyFileProcess _currentFileProcess;

        public event CopyStartEventHandler OnCopyStart;
        public event CopyProgressEventHandler OnCopyProgress;
        public event CopyCompleteEventHandler OnCopyComplete;
        public event CopyErrorEventHandler OnCopyError;

        /// <summary>
        /// Add oldFileName to copy process and begin process.
        /// </summary>
        /// <param name="oldFileName">OldFile name</param>
        /// <param name="newFileName">NewFile name</param>
        public void CopyFile(string oldFileName, string newFileName)
        {
            if (IsActive)
            {
                // Raised without a null check, so an OnCopyError handler must be attached before
                // calling.
                OnCopyError(oldFileName, newFileName, CopyError.IncorrectUsage, "Copy is in process");
                return;
            }
            
            if (!SourceDestFileCheck(oldFileName, newFileName)) { return; }
            
            // Drops any earlier list; the guard above keeps this from happening while a copy
            // thread runs.
            ClearCopyList();
            AddFileToCopyList(oldFileName, newFileName);
            Start();
        }

        public void CopyFiles(string[] oldFileNames, string[] newFileNames) 
        {
            if (IsActive)
            {
                OnCopyError("", "", CopyError.IncorrectUsage, "Copy is in process");
                return;
            }

            // Names are paired by index, so both arrays must have the same length.
            if (oldFileNames.Length != newFileNames.Length)
            {
                OnCopyError("", "", CopyError.IncorrectUsage, "Incorrect amount of file names");
                return;
            }

            // Every pair is checked before any is queued; the first bad pair raises its error and
            // nothing is copied.
            for (int i=0; i<oldFileNames.Length; i++)
            {
                if (!SourceDestFileCheck(oldFileNames[i], newFileNames[i])) 
                { 
                    return; 
                }
            }

            try
            {
                ClearCopyList();
                for (int i = 0; i < oldFileNames.Length; i++)
                {
                    AddFileToCopyList(oldFileNames[i], newFileNames[i]);
                }
            }
            catch (Exception e)
            {
                string strError = "Can't add files to copy list.";
                SysLog.Error(e, strError);
                OnCopyError("", "", CopyError.General, strError + " " + e.Message);
            }
            // Starts even if queuing failed, running whatever entries were added.
            Start();
        }

        public void CopyFileSynch(string oldFileName, string newFileName) 
        {
            // No active-thread check or name validation here; the copy runs on the calling thread
            // and returns when it ends, with failures reported through OnCopyError.
            ClearCopyList();
            AddFileToCopyList(oldFileName, newFileName);
            CopyThread();
        }

        /// <summary>
        /// Check source and destination file names, returns true if everything is ok,
        /// otherwise OnError event will be called and function returns false.
        /// </summary>
        private bool SourceDestFileCheck(string sourceName, string destinationName)
        {
            // Checks run in order: source present, destination name valid, destination absent,
            // destination folder present.
            if (!File.Exists(sourceName))
            {
                OnCopyError(sourceName, destinationName,
                            CopyError.IncorrectUsage, "File not found. Enter corrent source file name.");
                return false;
            }

            FileInfo destinationFileInfo = null;

            //check for invalid chars in destination file name
            try
            {
                // Constructing the FileInfo serves as the name check; no file is opened.
                destinationFileInfo = new System.IO.FileInfo(destinationName);
            }
            catch (System.IO.PathTooLongException)
            {
                OnCopyError(sourceName, destinationName,
                            CopyError.IncorrectUsage, "Pathname or filename is longer than the system-defined maximum length.");
                return false;
            }
            catch (ArgumentNullException)
            {
                // This handler must stay before the ArgumentException one, which would otherwise
                // catch it as its base type.
                OnCopyError(sourceName, destinationName,
                            CopyError.IncorrectUsage, "Incorrect destination name.");
                return false;
            }
            catch (System.Security.SecurityException)
            {
                OnCopyError(sourceName, destinationName,
                            CopyError.IncorrectUsage, "You dont have required permission to write to this destination.");
                return false;
            }
            catch (System.ArgumentException)
            {
                OnCopyError(sourceName, destinationName,
                            CopyError.IncorrectUsage, "Wrong destination name.");
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                OnCopyError(sourceName, destinationName,
                            CopyError.IncorrectUsage, "You dont have required permission to write to this destination.");
                return false;
            }
            catch (NotSupportedException)
            {
                OnCopyError(sourceName, destinationName,
                            CopyError.IncorrectUsage,
                            "Destination filename contains a colon (:) in the middle of the string.");
                return false;
            }

            // An existing destination is refused here, and CopyFileEx is also told to fail on one
            // unless NormalCopyFileProcess.OverrideExist is set.
            if (File.Exists(destinationName))
            {
                OnCopyError(sourceName, destinationName,
                            CopyError.IncorrectUsage,
                            "Destination filename already exists - delete it and try again.");
                return false;
            }

            // DirectoryName is null for a root path; DirExists then returns false and this error
            // is raised.
            if (!DirExists(destinationFileInfo.DirectoryName))
            {
                OnCopyError(sourceName, destinationName,
                            CopyError.IncorrectUsage, "Destination folder does not exist");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds a CopyFileProcess for the given source and destination file names
        /// to the copy list.
        /// </summary>
        private void AddFileToCopyList(string oldFileName, string newFileName)
        {
            CopyFileProcess copyFileProcess;

			try 
			{
				SysLog.Info("Start to add file to copy list: oldFileName=[{0}], newFileName=[{1}]", oldFileName, newFileName);
                lock (_copyFileProcesses)
                {
                    // A repeated pair keeps the existing entry and returns without the finish log.
                    if (_copyFileProcesses.ContainsKey(oldFileName + newFileName))
                    {
                        return;
                    }
                    copyFileProcess = new CopyFileProcess(oldFileName, newFileName);
                    // Inside this class OnCopyProgress is the delegate field, so this adds the
                    // handlers subscribed at this moment; handlers added to CopyProcess later do
                    // not reach already queued files.
                    copyFileProcess.OnCopyProgress += OnCopyProgress;
                    _copyFileProcesses.Add(oldFileName + newFileName, copyFileProcess);
                }
				SysLog.Info("Finish to add file to copy list: oldFileName=[{0}], newFileName=[{1}]", oldFileName, newFileName);
			}
			catch (System.Exception e) 
			{
				string strError = "Can't add file " + oldFileName + " to copy list to " + newFileName + ".";
				SysLog.Error(e, "while adding file to copy list: oldFileName=[{0}], newFileName=[{1}]", oldFileName, newFileName);
				// The error is reported and swallowed, so callers go on with the next pair.
				OnCopyError(oldFileName, newFileName, CopyError.General, strError + " " + e.Message);
			}
        }

        private void ClearCopyList()
        {
            lock (_copyFileProcesses)
            {
                foreach (CopyFileProcess copyProcess in _copyFileProcesses.Values)
                {
                    // Detaches the CopyProcess handlers from each item before the list is emptied.
                    copyProcess.OnCopyProgress -= OnCopyProgress;
                }
                _copyFileProcesses.Clear();
            }
        }

        private void Start()
        {
            try
            {
                SysLog.Info("Start copy thread...");
                // Created under the same lock IsActive reads, so IsActive never sees a half-set
                // thread field.
                lock (this)
                {
                    ThreadStart ts = new ThreadStart(CopyThread);
                    // A default thread is a foreground thread, so the process stays alive until
                    // the batch finishes.
                    _copyThread = new Thread(ts);
                    _copyThread.Start();
                }
                SysLog.Info("Done");
            }
            catch (Exception e)
            {
                SysLog.Error(e);
                OnCopyError("", "", CopyError.General, "Can't start copy thread. " + e.Message);
            }
        }
        
        public void Cancel()
        {
            // Does nothing when idle or during a CopyFileSynch run.
            if (!IsActive) { return; }

            try
            {
                lock (_copyFileProcesses)
                {
                    if (_currentFileProcess != null)
                    {
                        // Only the file in progress is cancelled; CopyThread reports it as
                        // Cancelled through OnCopyComplete and then moves on to the next queued
                        // file.
                        _currentFileProcess.Cancel();
                    }
                }      
            }
            catch (Exception e)
            {
                string strError = "Can't abort copy thread.";
                SysLog.Error(e, strError);
                OnCopyError("", "", CopyError.General, strError + " " + e.Message);
            }
        }

        public void Pause()
        {
            if (!IsActive) { return; }
            
            try
            {
                // The copy thread holds before its next file; the file in progress holds at its
                // own pause points.
                _resumed.Reset();
                // Read without the list lock; between files it may still point to the last
                // finished item, which has no running copy to pause.
                if (_currentFileProcess != null)
                {
                    _currentFileProcess.Pause();
                }
            }
            catch (Exception e)
            {
                string strError = "Can't pause copy thread.";
                SysLog.Error(e, strError);
                OnCopyError("", "", CopyError.General, strError + " " + e.Message);
            }
        }

        public void Resume()
        {
            if (!IsActive) { return; }
            
            try
            {
                // Releases the copy thread if it is waiting before its next file.
                _resumed.Set();
                if (_currentFileProcess != null)
                {
                    _currentFileProcess.Resume();
                }
            }
            catch (Exception e)
            {
                string strError = "Can't resume copy thread.";
                SysLog.Error(e, strError);
                OnCopyError("", "", CopyError.General, strError + " " + e.Message);
            }
        }

        private void CopyThread()
        {
            string oldFileName = string.Empty;
            string newFileName = string.Empty;
            try
            {
                SysLog.Info("Start copy thread");
                // Hashtable enumeration follows hash order, so files need not be copied in the
                // order they were added.
                foreach (CopyFileProcess cp in _copyFileProcesses.Values)
                {
                    // Blocks here while paused, before the next file starts.
                    _resumed.WaitOne();
                    lock (_copyFileProcesses)
                    {
                        _currentFileProcess = cp;
                    }
                    
                    oldFileName = cp.OldFileName;
                    newFileName = cp.NewFileName;

                    if (OnCopyStart != null) { OnCopyStart(oldFileName, newFileName); }
                    // An exception from any file ends the whole batch; the remaining files are
                    // skipped and no OnCopyComplete is raised for the failing one.
                    CopyResult res = cp.Copy();
                    if (OnCopyComplete != null) { OnCopyComplete(oldFileName, newFileName, res); }
                }
                SysLog.Info("Done");
            }
            catch (Exception e)
            {
                string strError = "Error during " + oldFileName + " file copy to " + newFileName + ".";
                SysLog.Error(e, strError);
                // The names are those of the file that failed, or empty if no file had started.
                if (OnCopyError != null) { OnCopyError(oldFileName, newFileName, CopyError.General, e.Message); }
            }
            finally
            {
                // The list is always emptied when the run ends, so a new batch starts from an
                // empty list, and not paused.
                ClearCopyList();
                _resumed.Set();
            }
        }

        private static bool DirExists(string sDirName)
        {
            try
            {
                // Any exception counts as a missing folder.
                return Directory.Exists(sDirName);
            }
            catch (Exception)
            {
                return false;
            }

        }
    }
}
