/*
 * Implements IVSS by routing everything through one CVSBackupClass object that creates a volume
 * snapshot in a single call. StartSnapshotSet and AbortAllSnapshotsInProgress therefore do nothing
 * and report success. AddToSnapshotSet creates the object on first use and takes the snapshot.
 * DoSnapshotSet returns a stub that reports VSS_S_ASYNC_FINISHED at once, so Snapshot's polling
 * loop ends after its first QueryStatus and counts the snapshot as made.
 */
using System;

namespace VSBackup
{
    public class VSSVistaClass: IVSS
    {
        VSBackupVista.CVSBackupClass _vss;
        
        public bool StartSnapshotSet(out Guid pSnapshotSetId)
        {
            // Nothing to do
            pSnapshotSetId = Guid.Empty;
            // The set ID is produced later, by AddToSnapshotSet.
            return true;
        }

        public bool AddToSnapshotSet(string pwszVolumeName, Guid ProviderId, out Guid pSnapshotSetId, out Guid pSnapshotId)
        {
            pSnapshotId = Guid.Empty;
            pSnapshotSetId = Guid.Empty;

            try
            {
                // The object is created on first use here. DeleteSnapshots and
                // GetSnapshotDeviceName use the instance created here.
                if (_vss == null)
                {
                    _vss = new VSBackupVista.CVSBackupClass();
                }

                // This one call fills both IDs. Snapshot keeps the set ID for DeleteSnapshots and
                // the snapshot ID for GetSnapshotDeviceName.
                _vss.CreateVolumeSnapshot(
                            pwszVolumeName,
                            out pSnapshotSetId,
                            out pSnapshotId);

                return true;
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in VSSVistaClass::AddToSnapshotSet() function");
                return false;
            }
        }

        public bool AbortAllSnapshotsInProgress()
        {
            // Nothing to do
            return true;
        }

        public bool DeleteSnapshots(Guid SourceObjectId)
        {
            try
            {
                _vss.DeleteSnapshots(SourceObjectId);

                return true;
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in VSSVistaClass::AddToSnapshotSet() function");
                return false;
            }

        }

        public string GetSnapshotDeviceName(Guid oSnapShotID)
        {
            // It starts empty so that a failed lookup returns string.Empty, the same result the
            // other IVSS implementations give.
            string s = string.Empty;
            try
            {
                s = _vss.GetSnapshotDeviceName(oSnapShotID);
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in VSSVistaClass::GetSnapshotDeviceName() function");
            }
            return s;
        }

        public bool DoSnapshotSet(out IVssAsync ppAsync)
        {
            // No real async handle exists here. The stub is built with null and ignores its
            // argument.
            ppAsync = new AsyncVista(null);

            return true;
        }

        class AsyncVista : IVssAsync
        {
            const uint VSS_S_ASYNC_FINISHED = 0x4230A;
            public AsyncVista(VSS.IVssAsync asunc)
            {
            }
        #region IVssAsync implementation

            public void Cancel()
            {
            }

            public void QueryStatus(out int pHrResult, ref int pReserved)
            {
                // This always reports finished and leaves pReserved untouched. Snapshot sets
                // pReserved to 0 before each query, so it reports progress 0.
                pHrResult = (int)VSS_S_ASYNC_FINISHED;
            }

            public void Wait(UInt32 dwMilliseconds)
            {
            }
        #endregion
        }
    }
}
