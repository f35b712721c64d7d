// Stands for the COM interop assemblies of the Volume Shadow Copy Service that part 023 (VSBackup) binds
// to: VSS (XP), VSS2003 and VSBackupVista. VSS is a Windows service and does not exist here: every call
// fails with a COMException, which 023's wrappers catch and turn into false or an empty device name
// (their own error path). Only the members 023 calls.
using System;
using System.Runtime.InteropServices;

internal static class VssUnavailable
{
    internal static COMException Error() => new COMException("The Volume Shadow Copy Service is not available on this machine");
}

namespace VSS
{
    public enum _VSS_OBJECT_TYPE
    {
        VSS_OBJECT_SNAPSHOT_SET = 2,
    }

    public struct _VSS_SNAPSHOT_PROP
    {
        public string m_pwszSnapshotDeviceObject;
    }

    public interface IVssAsync
    {
        void Cancel();
        void QueryStatus(out int pHrResult, out int pReserved);
        void Wait();
    }

    public class VSSCoordinatorClass
    {
        public void StartSnapshotSet(out Guid pSnapshotSetId) { throw VssUnavailable.Error(); }
        public void AddToSnapshotSet(string pwszVolumeName, Guid ProviderId, out Guid pSnapshotId) { throw VssUnavailable.Error(); }
        public void AbortAllSnapshotsInProgress() { throw VssUnavailable.Error(); }
        public void DeleteSnapshots(Guid SourceObjectId, _VSS_OBJECT_TYPE eSourceObjectType, int bForceDelete, out int plDeletedSnapshots, out Guid pNondeletedSnapshotID) { throw VssUnavailable.Error(); }
        public void GetSnapshotProperties(Guid SnapshotId, out _VSS_SNAPSHOT_PROP pProp) { throw VssUnavailable.Error(); }
        public void DoSnapshotSet(object pCallback, out IVssAsync ppAsync) { throw VssUnavailable.Error(); }
    }
}

namespace VSS2003
{
    public enum _VSS_OBJECT_TYPE
    {
        VSS_OBJECT_SNAPSHOT_SET = 2,
    }

    public struct _VSS_SNAPSHOT_PROP
    {
        public string m_pwszSnapshotDeviceObject;
    }

    public interface IVssAsync
    {
        void Cancel();
        void QueryStatus(out int pHrResult, out int pReserved);
        void Wait(uint dwMilliseconds);
    }

    public class VSSCoordinatorClass
    {
        public void StartSnapshotSet(out Guid pSnapshotSetId) { throw VssUnavailable.Error(); }
        public void AddToSnapshotSet(string pwszVolumeName, Guid ProviderId, out Guid pSnapshotId) { throw VssUnavailable.Error(); }
        public void AbortAllSnapshotsInProgress() { throw VssUnavailable.Error(); }
        public void DeleteSnapshots(Guid SourceObjectId, _VSS_OBJECT_TYPE eSourceObjectType, int bForceDelete, out int plDeletedSnapshots, out Guid pNondeletedSnapshotID) { throw VssUnavailable.Error(); }
        public void GetSnapshotProperties(Guid SnapshotId, out _VSS_SNAPSHOT_PROP pProp) { throw VssUnavailable.Error(); }
        public void DoSnapshotSet(object pCallback, out IVssAsync ppAsync) { throw VssUnavailable.Error(); }
    }
}

namespace VSBackupVista
{
    public class CVSBackupClass
    {
        public void CreateVolumeSnapshot(string pwszVolumeName, out Guid pSnapshotSetId, out Guid pSnapshotId) { throw VssUnavailable.Error(); }
        public void DeleteSnapshots(Guid SourceObjectId) { throw VssUnavailable.Error(); }
        public string GetSnapshotDeviceName(Guid SnapshotId) { throw VssUnavailable.Error(); }
    }
}
