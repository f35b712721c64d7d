/*
 * Adapts the VSS2003 coordinator COM object to IVSS, which Snapshot calls in this order:
 * AbortAllSnapshotsInProgress, StartSnapshotSet, AddToSnapshotSet, DoSnapshotSet, and then polling
 * of the returned IVssAsync. GetSnapshotDeviceName and DeleteSnapshots come after that. Each call
 * catches exceptions, logs them, and returns false or an empty string so the exception does not
 * propagate. The set ID from StartSnapshotSet is kept in a field because the coordinator's
 * AddToSnapshotSet yields only the snapshot ID.
 */
using System;

namespace VSBackup
{
    public class VSS2003Class: IVSS
    {
        VSS2003.VSSCoordinatorClass _vss = new VSS2003.VSSCoordinatorClass();
        /// <summary>
        /// Holds the set ID from the last successful StartSnapshotSet. It stays Guid.Empty until
        /// then, so calling AddToSnapshotSet first reports an empty set ID.
        /// </summary>
        Guid _snapshotSetId = Guid.Empty;
        
        public bool StartSnapshotSet(out Guid pSnapshotSetId)
        {
            // It is assigned before the try because an out parameter must be set on every return
            // path, including the false returned from the catch.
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
                        "Error in VSS2003Class::StartSnapshotSet() function");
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
                // The coordinator returns only the snapshot ID, so the set ID is taken from the
                // saved field. Snapshot later passes that set ID to DeleteSnapshots.
                pSnapshotSetId = _snapshotSetId;
                return true;
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in VSS2003Class::AddToSnapshotSet() function");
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
                    "Error in VSS2003Class::AbortAllSnapshotsInProgress() function");
                return false;
            }
        }

        public bool DeleteSnapshots(Guid SourceObjectId)
        {
            try
            {
                int deleted;
                Guid guid = Guid.Empty;

                // This deletes by snapshot set, which matches the set ID that Snapshot stores and
                // passes in.
                _vss.DeleteSnapshots(
                    SourceObjectId,
                    VSS2003._VSS_OBJECT_TYPE.VSS_OBJECT_SNAPSHOT_SET,
                    1,
                    out deleted,
                    out guid);

                // The GUID out value decides the result: Guid.Empty returns true, and any other
                // GUID returns false even though nothing was thrown.
                if (guid == Guid.Empty)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in VSS2003Class::DeleteSnapshots() function");
                return false;
            }
        }

        public string GetSnapshotDeviceName(Guid oSnapShotID)
        {
            try
            {
                VSS2003._VSS_SNAPSHOT_PROP p;

                _vss.GetSnapshotProperties(
                            oSnapShotID,
                            out p);

                // Only the device object path is taken from the properties. Snapshot stores it as
                // DeviceName, and VSBackup returns it to callers of CreateSnapshot and
                // DeleteSnapshot.
                return p.m_pwszSnapshotDeviceObject;
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in VSS2003Class::GetSnapshotDeviceName() function");
                return string.Empty;
            }
        }


        public bool DoSnapshotSet(
                        out IVssAsync ppAsync)
        {
            ppAsync = null;
            try
            {
                VSS2003.IVssAsync asunc;
                _vss.DoSnapshotSet(null, out asunc);
                // The coordinator's handle is wrapped so that Snapshot can poll it through the
                // version-neutral IVssAsync.
                ppAsync = new Async2003(asunc);
                return true;
            }
            catch (Exception ex)
            {
                System.SysLog.Error(ex,
                    "Error in VSS2003Class::DoSnapshotSet() function");
                return false;
            }
        }

        /// <summary>
        /// Forwards each IVssAsync call to the coordinator's async handle.
        /// </summary>
        private class Async2003 : IVssAsync
        {
            VSS2003.IVssAsync _asunc;

            public Async2003(VSS2003.IVssAsync asunc)
            {
                _asunc = asunc;
            }

            public void Cancel()
            {
                _asunc.Cancel();
            }

            public void QueryStatus(out int pHrResult, ref int pReserved)
            {
                // The reserved value arrives through an out argument and is copied into the ref
                // parameter. Snapshot passes that value on as the progress figure in
                // OnCreateProgress.
                _asunc.QueryStatus(
                    out pHrResult,
                    out pReserved);
            }

            public void Wait(UInt32 dwMilliseconds)
            {
                _asunc.Wait(
                    dwMilliseconds);
            }
        }
    }
}
