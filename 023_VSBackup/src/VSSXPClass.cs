/*
 * Adapts the VSS coordinator COM object to IVSS for the path Snapshot selects on Windows XP.
 * Snapshot calls AbortAllSnapshotsInProgress, StartSnapshotSet, AddToSnapshotSet and DoSnapshotSet
 * in that order, then polls the wrapped async handle until the status is no longer pending. Every
 * method catches exceptions, logs them, and returns false or an empty string. The snapshot set ID
 * from StartSnapshotSet is remembered so that AddToSnapshotSet can report it along with the
 * snapshot ID.
 */
using System;

namespace VSBackup
{
    public class VSSXPClass: IVSS
    {
        VSS.VSSCoordinatorClass _vss = new VSS.VSSCoordinatorClass();
        /// <summary>
        /// Holds the set ID saved by StartSnapshotSet. It is still Guid.Empty if AddToSnapshotSet
        /// runs before any successful start.
        /// </summary>
        Guid _snapshotSetId = Guid.Empty;

        public bool StartSnapshotSet(out Guid pSnapshotSetId)
        {
            // It is set before the try so the out parameter has a value when the catch returns
            // false.
            pSnapshotSetId = Guid.Empty;
            try
            {
                _vss.StartSnapshotSet(out pSnapshotSetId);
                _snapshotSetId = pSnapshotSetId;
                return true;
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex, 
                        "Error in VSSXPClass::StartSnapshotSet() function");
                return false;
            }
        }

        public bool AddToSnapshotSet(string pwszVolumeName, Guid ProviderId, out Guid pSnapshotSetId, out Guid pSnapshotId)
        {
            pSnapshotSetId = Guid.Empty;
            pSnapshotId = Guid.Empty;

            try
            {
                _vss.AddToSnapshotSet(
                                pwszVolumeName,
                                ProviderId,
                                out pSnapshotId);
                // The coordinator gives back only the snapshot ID, so the set ID comes from the
                // field. Snapshot then uses that set ID for DeleteSnapshots.
                pSnapshotSetId = _snapshotSetId;
                return true;
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in VSSXPClass::AddToSnapshotSet() function");
                return false;
            }
        }

        public bool AbortAllSnapshotsInProgress()
        {
            try
            {
                _vss.AbortAllSnapshotsInProgress();
                return true;
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex, 
                    "Error in VSSXPClass::AbortAllSnapshotsInProgress() function");
                return false;
            }
        }

        public bool DeleteSnapshots(Guid SourceObjectId)
        {
            try
            {
                int deleted;
                Guid guid = Guid.Empty;

                // This removes the whole snapshot set rather than a single snapshot, matching the
                // set ID Snapshot keeps.
                _vss.DeleteSnapshots(
                    SourceObjectId,
                    VSS._VSS_OBJECT_TYPE.VSS_OBJECT_SNAPSHOT_SET,
                    1,
                    out deleted,
                    out guid);
                
                // Only an empty returned GUID counts as success. Any other GUID yields false even
                // when the call did not throw.
                if (guid == Guid.Empty)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex, 
                    "Error in VSSXPClass::DeleteSnapshots() function");
                return false;
            }
        }

        public string GetSnapshotDeviceName(Guid oSnapShotID)
        {
            try
            {
                VSS._VSS_SNAPSHOT_PROP p;

                _vss.GetSnapshotProperties(
                            oSnapShotID,
                            out p);

                // Snapshot exposes this device object path as DeviceName.
                return p.m_pwszSnapshotDeviceObject;
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex, 
                    "Error in VSSXPClass::GetSnapshotDeviceName() function");
                return string.Empty;
            }
        }

        public bool DoSnapshotSet(
                        out IVssAsync ppAsync)
        {
            ppAsync = null;
            try
            {
                VSS.IVssAsync asunc;
                // The returned async handle is wrapped so that Snapshot can call QueryStatus on it
                // through IVssAsync.
                _vss.DoSnapshotSet(null, out asunc);
                ppAsync = new AsyncXP(asunc);
                return true;
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex, 
                    "Error in VSSXPClass::DoSnapshotSet() function");
                return false;
            }
        }

        /// <summary>
        /// Passes IVssAsync calls through to the coordinator's own async handle.
        /// </summary>
        private class AsyncXP : IVssAsync
        {
            VSS.IVssAsync _asunc;
            
            public AsyncXP(VSS.IVssAsync asunc )
            {
                _asunc = asunc;
            }

            public void Cancel()
            {
                _asunc.Cancel();
            }

            public void QueryStatus(out int pHrResult, ref int pReserved)
            {
                // The out value from the coordinator overwrites the ref argument. Snapshot
                // forwards it as the progress figure of OnCreateProgress.
                _asunc.QueryStatus(
                    out pHrResult,
                    out pReserved);
            }

            public void Wait(UInt32 dwMilliseconds)
            {
                _asunc.Wait();
            }
        }
    }
}
