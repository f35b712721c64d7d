using System;

namespace VSBackup
{
    /// <summary>
    /// This class wrapps around VSS COM library
    /// </summary>
    public class Snapshot
    {
        
        /// <summary>
        /// Returns name of the dynamically generated Snapshot device name
        /// for the given volume
        /// </summary>
        public string DeviceName
        {
            // Empty until MakeNewSnapshot succeeds; stays empty if the device name lookup fails
            // after the snapshot is made.
            get { return _msDeviceName; }
        }

        //-------------------------------
        // Common
        private const uint VSS_E_BAD_STATE = 0x80042301;
        private const uint VSS_E_PROVIDER_ALREADY_REGISTERED = 0x80042303;
        private const uint VSS_E_PROVIDER_NOT_REGISTERED = 0x80042304;
        private const uint VSS_E_PROVIDER_VETO = 0x80042306;
        private const uint VSS_E_PROVIDER_IN_USE = 0x80042307;
        private const uint VSS_E_OBJECT_NOT_FOUND = 0x80042308;
        private const uint VSS_S_ASYNC_PENDING = 0x42309;
        private const uint VSS_S_ASYNC_FINISHED = 0x4230A;
        private const uint VSS_S_ASYNC_CANCELLED = 0x4230B;
        private const uint VSS_E_VOLUME_NOT_SUPPORTED = 0x8004230C;
        private const uint VSS_E_VOLUME_NOT_SUPPORTED_BY_PROVIDER = 0x8004230E;
        private const uint VSS_E_OBJECT_ALREADY_EXISTS = 0x8004230D;
        private const uint VSS_E_UNEXPECTED_PROVIDER_ERROR = 0x8004230F;
        private const uint VSS_E_CORRUPT_XML_DOCUMENT = 0x80042310;
        private const uint VSS_E_INVALID_XML_DOCUMENT = 0x80042311;
        private const uint VSS_E_MAXIMUM_NUMBER_OF_VOLUMES_REACHED = 0x80042312;
        private const uint VSS_E_FLUSH_WRITES_TIMEOUT = 0x80042313;
        private const uint VSS_E_HOLD_WRITES_TIMEOUT = 0x80042314;
        private const uint VSS_E_UNEXPECTED_WRITER_ERROR = 0x80042315;
        private const uint VSS_E_SNAPSHOT_SET_IN_PROGRESS = 0x80042316;
        private const uint VSS_E_MAXIMUM_NUMBER_OF_SNAPSHOTS_REACHED = 0x80042317;
        private const uint VSS_E_WRITER_INFRASTRUCTURE = 0x80042318;
        private const uint VSS_E_WRITER_NOT_RESPONDING = 0x80042319;
        private const uint VSS_E_WRITER_ALREADY_SUBSCRIBED = 0x8004231A;
        private const uint VSS_E_UNSUPPORTED_CONTEXT = 0x8004231B;
        private const uint VSS_E_VOLUME_IN_USE = 0x8004231D;
        private const uint VSS_E_MAXIMUM_DIFFAREA_ASSOCIATIONS_REACHED = 0x8004231E;
        private const uint VSS_E_INSUFFICIENT_STORAGE = 0x8004231F;
        private const uint VSS_E_NO_SNAPSHOTS_IMPORTED = 0x80042320;
        private const uint VSS_S_SOME_SNAPSHOTS_NOT_IMPORTED = 0x42321;
        //-------------------------------
        private IVSS _vss;
        /// <summary>
        /// Set by MakeNewSnapshot and used by Delete, so Delete removes the whole set made by the
        /// last successful call on this instance.
        /// </summary>
        private Guid _moSnapshotSetID;
        private Guid _moSnapshotID;
        //-------------------------------
        private string _msDeviceName;
        /// <summary>
        /// Written by Pause and Resume from another thread and polled inside the creation loop.
        /// </summary>
        private bool _pause = false;

        //-------------------------------
        // Events declaration. Just forward to VSS :|
        public event SnapshotCreateProgressEventHandler OnCreateProgress;

        //-------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        public Snapshot()
        {
            // Picks the wrapper for the running OS generation; any other version makes the
            // constructor throw NotSupportedException.
            switch (OSDetector.GetWindowsVersion)
            {
                case OSVersion.WindowsXP:
                    _vss = new VSSXPClass();
                    break;
                case OSVersion.Windows2003Server:
                    _vss = new VSS2003Class();
                    break;
                case OSVersion.WindowsVista:
                    _vss = new VSSVistaClass();
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Drops the wrapper reference and forces collection plus finalizers so the COM objects
        /// behind it are released now instead of at some later collection.
        /// </summary>
        public void Dispose()
        {
            _vss = null;
            
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Makes new SNAPSHOT for the given volume.
        /// </summary>
        /// <param name="volume">Volume name</param>
        /// <returns>true - on success, false - otherwise</returns>
        public bool MakeNewSnapshot(string volume)
        {
            bool res = false;

            try
            {
                // Clears any creation left in progress before a new set is started; if the abort
                // fails, no snapshot is attempted and false is returned.
                if (Abort()) // abort all active snapshots in progress
                {
                    if (MakeNewSnapshot(volume, out _moSnapshotSetID, out _moSnapshotID))
                    {
                        // The device name is read only after creation has finished, because the
                        // snapshot must exist before its properties can be queried.
                        _msDeviceName = GetSnapshotDeviceName(_moSnapshotID);
                        res = true;
                    }
                }
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in Snapshot::MakeNewSnapshot() function");
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Creates new snapshot for the given volume
        /// </summary>
        /// <param name="volume">Volume name</param>
        /// <param name="output_SnapShotSetID">Output parameter. Snapshot set ID for the given volume</param>
        /// <param name="output_SnapShotID">Output parameter. Snapshot ID for the given volume</param>
        /// <returns>true - on success, false - otherwise</returns>
        private bool MakeNewSnapshot(string volume, out Guid output_SnapShotSetID, out Guid output_SnapShotID)
        {
            bool result = false;
            output_SnapShotSetID = Guid.Empty;
            output_SnapShotID = Guid.Empty;

            try
            {
                IVssAsync ppAsync = null;

                // Resets pause on each new creation, so a Pause left over from an earlier run does
                // not stall this one.
                _pause = false;

                // StartSnapshotSet, AddToSnapshotSet and DoSnapshotSet must run in this order;
                // each returns false on failure, and the remaining steps are then skipped.
                if (_vss.StartSnapshotSet(out output_SnapShotSetID))
                {
                    if (_vss.AddToSnapshotSet(
                                volume,
                                Guid.Empty,
                                out output_SnapShotSetID,
                                out output_SnapShotID))
                    {
                        if (_vss.DoSnapshotSet(out ppAsync))
                        {
                            int errorRes = 0;

                            // The loop keeps polling every 500 ms while the status is
                            // VSS_S_ASYNC_PENDING. Any other status, including cancelled or an error code, ends it.
                            do
                            {
                                // Blocks here while paused, checking every 100 ms; progress is not
                                // queried during a pause.
                                while (_pause)
                                {
                                    System.Threading.Thread.Sleep(100);
                                }

                                int pReserved = 0;
                                ppAsync.QueryStatus(out errorRes, ref pReserved);

                                if (OnCreateProgress != null)
                                {
                                    // pReserved is passed on as the progress value exactly as
                                    // QueryStatus returns it.
                                    OnCreateProgress(volume, pReserved);
                                }

                                System.Threading.Thread.Sleep(500);
                               
                            } while (errorRes == VSS_S_ASYNC_PENDING);
                            result = (errorRes == VSS_S_ASYNC_FINISHED);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in Snapshot::MakeNewSnapshot() function");
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns name of dynamically generated Snapshot device name for the given snapshot id.
        /// </summary>
        /// <param name="oSnapShotID">Snapshot ID, which name should be returned</param>
        /// <returns>Name of dynamically generated Snapshot device on success, String.Empty otherwise</returns>
        private string GetSnapshotDeviceName(Guid oSnapShotID)
        {
            try
            {
                return _vss.GetSnapshotDeviceName(
                                oSnapShotID);
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in Snapshot::GetSnapshotDeviceName() function");
                return string.Empty;
            }
        }

        /// <summary>
        /// Pause snapshot creation process.
        /// </summary>
        public void Pause()
        {
            _pause = true;
        }

        /// <summary>
        /// Resumes snapshot creation process.
        /// </summary>
        public void Resume()
        {
            _pause = false;
        }

        /// <summary>
        /// Aborts all snapshoting operations in progress.
        /// </summary>
        /// <returns>true on success, false otherwise</returns>
        private bool Abort()
        {
            try
            {
                // On the Vista wrapper this always returns true and does nothing.
                return _vss.AbortAllSnapshotsInProgress();
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in Snapshot::Abort() function");
                return false;
            }
        }
        
        /// <summary>
        /// Deletes the given snapshot
        /// </summary>
        /// <returns>true of success, false otherwide</returns>
        public bool Delete()
        {
            try
            {
                // Deletes by the snapshot set ID, not the snapshot ID. Before a successful
                // MakeNewSnapshot this is Guid.Empty.
                return _vss.DeleteSnapshots(_moSnapshotSetID);
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in Snapshot::Delete() function for snapshot with GUID = " + _moSnapshotSetID.ToString());
                return false;
            }
        }
    }
}
