using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace VSBackup
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("571705ea-0509-11e0-b88e-001d60af2322")]
    [ComSourceInterfaces(typeof(IVSBackupEvents))]
    [ComVisible(true)]
    public class VSBackup : IVSBackup
    {
        //------------------------------------------------------
        // Private fields
        //------------------------------------------------------
        CopyProcess _copyProcess = new CopyProcess();
        /// <summary>
        /// Guards Initialize so the internal handlers are attached to _copyProcess only once;
        /// otherwise every copy call would add them again and each event would be raised several
        /// times.
        /// </summary>
        bool _initialized = false;

        //------------------------------------------------------
        // Wrapping up untyped _externalSnapshots
        Hashtable _externalSnapshots = new Hashtable();

        //------------------------------------------------------
        // Events proxy implementation
        
        // Copy Start Event
        public event CopyStartEventHandler OnCopyStart;
        
        // Copy Progress event
        public event CopyProgressEventHandler OnCopyProgress;

        // Copy Complete event
        public event CopyCompleteEventHandler OnCopyComplete;

        // Copy Error event
        public event CopyErrorEventHandler OnCopyError;

        //------------------------------------------------------
        // Private methods
        //------------------------------------------------------

        /// <summary>
        /// Initializes copy and snapshot functionality
        /// </summary>
        private void Initialize()
        {
            // Locks the instance so that concurrent first calls cannot both subscribe the
            // handlers.
            lock (this)
            {
                if (_initialized)
                    return;

                _copyProcess.OnCopyStart += OnCopyStartInternal;
                _copyProcess.OnCopyProgress += OnCopyProgressInternal;
                _copyProcess.OnCopyComplete += OnCopyCompleteInternal;
                _copyProcess.OnCopyError += OnCopyErrorInternal;

                _initialized = true;
            }
        }

        //------------------------------------------------------
        // Public methods
        //------------------------------------------------------

        /// <summary>
        /// Copies file using BAckup semantics.
        /// This will allow to copy Encrpyted and NOT_CONTENT_INDEXED files
        /// as well.
        /// </summary>
        /// <param name="sourceName">Source file path</param>
        /// <param name="destinationName">Destination file path</param>
        public void CopyFileSynch(string sourceName, string destinationName, bool overrideExist)
        {
            // OverrideExist is a static setting, so it applies to every copy that reads it, not
            // only to this call; CopyFile and CopyFiles reset it to false.
            NormalCopyFileProcess.OverrideExist = overrideExist;
            Initialize();
            _copyProcess.CopyFileSynch(sourceName, destinationName);
        }


        /// <summary>
        /// Copies file using COPYFILE semantics.
        /// All NTFS file metadata like ACL, Encryption bit,not_content_indexed bitand other voodoo flags
        /// will be preserved. However Encrypted or non content indexed files will fail. 
        /// </summary>
        /// <param name="sourceName">Source file path</param>
        /// <param name="destinationName">Destination file path</param>
        public void CopyFile(string sourceName, string destinationName)
        {
            NormalCopyFileProcess.OverrideExist = false; // default value
            Initialize();
            _copyProcess.CopyFile(sourceName, destinationName);
        }

        /// <summary>
        /// Copies a set of files to different locations.
        /// This is an optimized method of copying set of files in
        /// comparison with iteratively calling CopyFile
        /// </summary>
        /// <param name="sourceNames">Source file names</param>
        /// <param name="destinationNames">Destination file names
        /// Note! Number of source file names and destination file names must match </param>
        public void CopyFiles(string[] sourceNames, string[] destinationNames)
        {
            NormalCopyFileProcess.OverrideExist = false;
            Initialize();
            _copyProcess.CopyFiles(sourceNames, destinationNames);
        }

        /// <summary>
        /// Aborts copy operation.
        /// Note, this method will ONLY cancel CopyFile and CopyFiles operation
        /// </summary>
        public void CancelCopy()
        {
            // Resumes after cancelling so that a paused copy can wake up and see the cancel
            // instead of staying blocked.
            _copyProcess.Cancel();
            _copyProcess.Resume();
        }

        /// <summary>
        /// Pause COPY operation
        /// </summary>
        public void PauseCopy()
        {
            _copyProcess.Pause();
        }

        /// <summary>
        /// Resume operation
        /// </summary>
        public void ResumeCopy()
        {
            _copyProcess.Resume();
        }

        /// <summary>
        /// Should be used to check if the file
        /// is locked and cannot be copied with COPY operation
        /// </summary>
        /// <param name="fileName">Source file path</param>
        /// <returns>True if file is locked, otherwise false</returns>
        public bool IsFileLocked(string fileName)
        {
            return FileStateDetector.IsFileLocked(fileName);
        }

        /// <summary>
        /// Should be used to check if a file is located
        /// on a remote True if file is locked, otherwise false
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool IsFileLocal(string fileName)
        {
            string deviceName = FileStateDetector.GetDeviceName(fileName);
            return FileStateDetector.IsFileLocal(deviceName);
        }

        /// <summary>
        /// Reuses an existing snapshot for the same volume and returns true without making a new
        /// one. The name is normalized first, so "c:" and "C:\Windows" map to the same key.
        /// </summary>
        public bool CreateSnapshot(string volume, out string snapshotDevice)
        {
            bool result;
            Snapshot s = null;

            try
            {
                volume = WorkOverVolumeName(volume);
                System.SysLog.Info("CreateSnapshot. Volume = '" + volume + "'");
                object o;
                lock (_externalSnapshots)
                {
                    o = _externalSnapshots[volume];
                }
                    // The lookup and the add use separate locks, so two concurrent calls for one
                    // volume can both reach this point; the second Add then throws, and the catch
                    // reports failure.
                    if (o == null)
                    {
                        System.SysLog.Info("CreateSnapshot. Creating new Snapshot object.");
                        s = new Snapshot();
                        result = s.MakeNewSnapshot(volume);

                        if (result)
                        {
                            lock (_externalSnapshots)
                            {
                                // Only successful snapshots are stored; a failed one is disposed
                                // below.
                                _externalSnapshots.Add(volume, s);
                            }
                        }
                    }
                    else
                    {
                        System.SysLog.Debug("CreateSnapshot. Snapshot object already exists.");
                        s = (Snapshot)o;
                        result = true;
                    }

                // If the snapshot succeeded but the device lookup failed, this is an empty string
                // while result is still true.
                snapshotDevice = s.DeviceName;

                System.SysLog.Debug("CreateSnapshot. Snapshot device name = '" + snapshotDevice + "'");

            }
            catch (Exception exception)
            {
                string message = "CreateSnapshot error for " + volume;
                System.SysLog.Error(exception, message);
                snapshotDevice = string.Empty;
                result = false;
            }

            // A snapshot taken from the table is never disposed here, because result is true on
            // that path.
            if (!result)
            {
                if (s != null)
                    s.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Returns false and an empty device name when no snapshot is stored for the volume.
        /// </summary>
        public bool DeleteSnapshot(string volume, out string snapshotDevice)
        {
            bool result = false;
            Snapshot s = null;

            try
            {
                volume = WorkOverVolumeName(volume);
                System.SysLog.Debug("DeleteSnapshot. Volume=[{0}]", volume);
                object o = null;
                lock (_externalSnapshots)
                {
                    o = _externalSnapshots[volume];
                }
                if (o == null)
                {
                    System.SysLog.Debug("DeleteSnapshot. Snapshot doesn't exist for the givven volume.");
                    snapshotDevice = string.Empty;
                    result = false;                    
                }
                else
                {
                    s = (Snapshot)o;
                    snapshotDevice = s.DeviceName;
                    System.SysLog.Debug("DeleteSnapshot. Snapshot device name=[{0}]", snapshotDevice);

                    // The entry is removed from the table even when Delete reports failure, so a
                    // retry will not find it.
                    result = s.Delete();

                    lock (_externalSnapshots)
                    {
                        System.SysLog.Debug("DeleteSnapshot. Removing snapshot from a list of snapshots.");
                        _externalSnapshots.Remove(volume);
                    }
                }
            }
            catch (Exception exception)
            {
                string message = "CreateSnapshot error for " + volume;
                System.SysLog.Error(exception, message);
                snapshotDevice = string.Empty;
                result = false;
            }

            // Disposes the wrapper on every path where it was found, since it is no longer held in
            // the table.
            if (s != null)
                s.Dispose();

            return result;
        }
        #region Private Methods

        /// <summary>
        /// Normalizes to upper case and "X:\" form, for example "c:\data" becomes "C:\" and "d:"
        /// becomes "D:\". Throws ArgumentException for anything shorter than two characters or not
        /// in drive-letter form. A null volume throws at ToUpper.
        /// </summary>
        private string WorkOverVolumeName(string volume)
        {
            volume = volume.ToUpper();
            //--- allowed only full volume names 'X:\' or X:
            // if someone passes 'X:\Documents and Settings' just cut to 'X:\'
            if (volume.Length > 3)
            {
                // Keeps only the first three characters; a longer path is cut to its root before
                // the checks below.
                volume = volume.Substring(0, 3);
            }
            //---

            if (volume.Length != 2 && volume.Length != 3)
                throw new ArgumentException();

            if (volume.Length == 2)
                volume = volume = volume + @"\";

            if (volume[2] != '\\')
                    throw new ArgumentException();

            if (volume[1] != ':')
                throw new ArgumentException();

            if (!char.IsLetter(volume[0]))
                throw new ArgumentException();

            return volume;
        } // WorkOverVolumeName(...)
        
        #endregion Private Methods

        #region Internal Events Processing

        /// <summary>
        /// Each forwarder catches and logs exceptions from subscribers, so a failing client handler
        /// cannot break the copy operation that raised the event.
        /// </summary>
        private void OnCopyStartInternal(string sourceName, string destinationName)
        {         
            try
            {
                if (OnCopyStart != null)
                    OnCopyStart(sourceName, destinationName);
            }
            catch (Exception exception)
            {
                string message = "OnCopyStartInternal exception.";
                System.SysLog.Error(exception, message);
            }
        }

        private void OnCopyProgressInternal(string sourceName, string destinationName, int transferredKB, int fileSizeKB)
        {
            try
            {
                if (OnCopyProgress != null)
                    OnCopyProgress(sourceName, destinationName, transferredKB, fileSizeKB);
            }
            catch (Exception exception)
            {
                string message = "OnCopyProgress exception.";
                System.SysLog.Error(exception, message);
            }
        }

        private void OnCopyCompleteInternal(string sourceName, string destinationName, CopyResult result)
        {
            try
            {
                if (OnCopyComplete != null)
                    OnCopyComplete(sourceName, destinationName, result);
            }
            catch (Exception exception)
            {
                string message = "OnCopyComplete exception.";
                System.SysLog.Error(exception, message);
            }
        }

        private void OnCopyErrorInternal(string sourceName, string destinationName, CopyError errorCode, string message)
        {
            try
            {
                if (OnCopyError != null)
                    OnCopyError(sourceName, destinationName, errorCode, message);
            }
            catch (Exception exception)
            {
                string msg = "OnCopyError exception.";
                System.SysLog.Error(exception, msg);
            }
        }

        #endregion Internal Events Processing
    }

}
