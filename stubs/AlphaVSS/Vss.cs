// Stand-in for AlphaVSS (Alphaleonis.Win32.Vss): the Windows Volume Shadow Copy service, a host service
// that is not served here. Only the members that 045's ShadowCopy, Tools and ServerBackup code calls.
// No writers are present; a "snapshot" of a volume is the live volume itself, so SnapshotDeviceObject
// is the root that was added to the set and the backup code reads the live files through it.
namespace Alphaleonis.Win32.Vss
{
    using System;
    using System.Collections.Generic;

    public enum VssBackupType { Undefined = 0, Full = 1, Incremental = 2, Differential = 3, Log = 4, Copy = 5, Other = 6 }

    public enum VssComponentType { Undefined = 0, DatabaseComponent = 1, FileGroupComponent = 2 }

    public enum VssWriterState
    {
        Unknown = 0, Stable = 1, WaitingForFreeze = 2, WaitingForThaw = 3, WaitingForPostSnapshot = 4,
        WaitingForBackupComplete = 5, FailedAtIdentify = 6, FailedAtPrepareBackup = 7, FailedAtPrepareSnapshot = 8,
        FailedAtFreeze = 9, FailedAtThaw = 10, FailedAtPostSnapshot = 11, FailedAtBackupComplete = 12,
        FailedAtPreRestore = 13, FailedAtPostRestore = 14, FailedAtBackupShutdown = 15
    }

    public class VssException : Exception
    {
        public VssException(string message) : base(message) { }
    }

    public class VssBadStateException : VssException
    {
        public VssBadStateException(string message) : base(message) { }
    }

    public class VssWMFileDescriptor
    {
        public string Path { get; set; }
        public string FileSpecification { get; set; }
    }

    public interface IVssWMComponent
    {
        string ComponentName { get; }
        string Caption { get; }
        string LogicalPath { get; }
        bool Selectable { get; }
        VssComponentType Type { get; }
        IList<VssWMFileDescriptor> Files { get; }
        IList<VssWMFileDescriptor> DatabaseFiles { get; }
        IList<VssWMFileDescriptor> DatabaseLogFiles { get; }
    }

    public interface IVssExamineWriterMetadata : IDisposable
    {
        Guid InstanceId { get; }
        Guid WriterId { get; }
        string WriterName { get; }
        IList<IVssWMComponent> Components { get; }
    }

    public class VssWriterStatusInfo
    {
        public Guid ClassId { get; set; }
        public Guid InstanceId { get; set; }
        public string Name { get; set; }
        public VssWriterState State { get; set; }
    }

    public class VssSnapshotProperties
    {
        public Guid SnapshotId { get; set; }
        public Guid SnapshotSetId { get; set; }
        public string OriginalVolumeName { get; set; }
        public string SnapshotDeviceObject { get; set; }
        public DateTime CreationTimestamp { get; set; }
    }

    public interface IVssBackupComponents : IDisposable
    {
        IList<IVssExamineWriterMetadata> WriterMetadata { get; }
        IList<VssWriterStatusInfo> WriterStatus { get; }
        void InitializeForBackup(string bareXml);
        void GatherWriterMetadata();
        void FreeWriterMetadata();
        void GatherWriterStatus();
        void DisableWriterClasses(Guid[] writerClassIds);
        Guid StartSnapshotSet();
        Guid AddToSnapshotSet(string volumeName);
        Guid AddToSnapshotSet(string volumeName, Guid providerId);
        void SetBackupState(bool selectComponents, bool backupBootableSystemState, VssBackupType backupType, bool partialFileSupport);
        void PrepareForBackup();
        void DoSnapshotSet();
        VssSnapshotProperties GetSnapshotProperties(Guid snapshotId);
        void AddComponent(Guid instanceId, Guid writerId, VssComponentType componentType, string logicalPath, string componentName);
        void SetBackupSucceeded(Guid instanceId, Guid writerId, VssComponentType componentType, string logicalPath, string componentName, bool succeeded);
        void BackupComplete();
        void AbortBackup();
        int DeleteSnapshotSet(Guid snapshotSetId, bool forceDelete);
    }

    public interface IVssImplementation
    {
        IVssBackupComponents CreateVssBackupComponents();
    }

    public static class VssUtils
    {
        public static IVssImplementation LoadImplementation()
        {
            return new LiveVolumeVssImplementation();
        }

        private class LiveVolumeVssImplementation : IVssImplementation
        {
            public IVssBackupComponents CreateVssBackupComponents()
            {
                return new LiveVolumeBackupComponents();
            }
        }

        /// <summary>No writers; each volume added to the set is its own snapshot.</summary>
        private class LiveVolumeBackupComponents : IVssBackupComponents
        {
            private readonly Dictionary<Guid, VssSnapshotProperties> _snapshots = new Dictionary<Guid, VssSnapshotProperties>();
            private Guid _setId;

            public IList<IVssExamineWriterMetadata> WriterMetadata { get; } = new List<IVssExamineWriterMetadata>();
            public IList<VssWriterStatusInfo> WriterStatus { get; } = new List<VssWriterStatusInfo>();

            public void InitializeForBackup(string bareXml) { }
            public void GatherWriterMetadata() { }
            public void FreeWriterMetadata() { }
            public void GatherWriterStatus() { }
            public void DisableWriterClasses(Guid[] writerClassIds) { }

            public Guid StartSnapshotSet()
            {
                _setId = Guid.NewGuid();
                return _setId;
            }

            public Guid AddToSnapshotSet(string volumeName)
            {
                return AddToSnapshotSet(volumeName, Guid.Empty);
            }

            public Guid AddToSnapshotSet(string volumeName, Guid providerId)
            {
                var id = Guid.NewGuid();
                _snapshots[id] = new VssSnapshotProperties
                {
                    SnapshotId = id,
                    SnapshotSetId = _setId,
                    OriginalVolumeName = volumeName,
                    SnapshotDeviceObject = volumeName,
                    CreationTimestamp = DateTime.Now
                };
                return id;
            }

            public void SetBackupState(bool selectComponents, bool backupBootableSystemState, VssBackupType backupType, bool partialFileSupport) { }
            public void PrepareForBackup() { }
            public void DoSnapshotSet() { }

            public VssSnapshotProperties GetSnapshotProperties(Guid snapshotId)
            {
                return _snapshots[snapshotId];
            }

            public void AddComponent(Guid instanceId, Guid writerId, VssComponentType componentType, string logicalPath, string componentName) { }
            public void SetBackupSucceeded(Guid instanceId, Guid writerId, VssComponentType componentType, string logicalPath, string componentName, bool succeeded) { }
            public void BackupComplete() { }
            public void AbortBackup() { }

            public int DeleteSnapshotSet(Guid snapshotSetId, bool forceDelete)
            {
                var count = _snapshots.Count;
                _snapshots.Clear();
                return count;
            }

            public void Dispose() { }
        }
    }
}
