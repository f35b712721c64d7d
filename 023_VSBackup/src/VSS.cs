/*
 * Contracts for building a Windows volume snapshot set and tracking its asynchronous creation,
 * plus a progress callback type and an operating-system version enumeration.
 */
using System;

namespace VSBackup
{
    public interface IVSS
    {
        bool StartSnapshotSet(out Guid pSnapshotSetId);
        bool AddToSnapshotSet(string pwszVolumeName, Guid ProviderId, out Guid pSnapshotSetId, out Guid pSnapshotId);
        bool AbortAllSnapshotsInProgress();
        bool DeleteSnapshots(Guid SourceObjectId);
        string GetSnapshotDeviceName(Guid oSnapShotID);
        /// <summary>
        /// Returns a success flag and hands back an IVssAsync, through which the caller can wait
        /// on, query or cancel the operation.
        /// </summary>
        bool DoSnapshotSet(out IVssAsync ppAsync);
    }

    public interface IVssAsync
    {
        void Cancel();
        /// <summary>
        /// Returns the operation's status code through pHrResult.
        /// </summary>
        void QueryStatus(out int pHrResult, ref int pReserved);
        void Wait(uint dwMilliseconds);
    }

    public delegate void SnapshotCreateProgressEventHandler(string volume, int copied);

    public enum OSVersion
    {
        WindowsXP,
        Windows2003Server,
        WindowsVista,
        Unsupported,
    }
}
