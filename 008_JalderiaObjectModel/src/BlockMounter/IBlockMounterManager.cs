/*
 * Declares the remote contract for mounting stored items: CreateMountSession returns a session id,
 * which the disk, volume and unmount calls and CloseMountSession then take as their first
 * argument.
 */
using System;
using Jalderia.ObjectModel.DataStorage;
using Jalderia.Common;

namespace Jalderia.ObjectModel.BlockMounter
{
    [RemotingShareInterface]
    public interface IBlockMounterManager
    {
        Guid CreateMountSession(Guid storageId, Guid catalogId, Guid sessionId, MountSessionType mountSessionType);
        void CloseMountSession(Guid mountSesionId);
        void MountDiskItem(Guid mountSessionId, Guid itemId);
        void MountVolumeItem(Guid mountSessionId, Guid itemId, char letter);
        void UnmountItem(Guid mountSessionId, Guid itemId);
    }

    /// <summary>
    /// Passed to CreateMountSession to choose the session kind; Disk is the zero value.
    /// </summary>
    public enum MountSessionType
    {
        Disk,
        Volume
    }
}
