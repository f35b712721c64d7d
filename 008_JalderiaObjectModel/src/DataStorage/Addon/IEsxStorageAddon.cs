/*
 * Declares the storage addon for Esx backups. Per-item and per-session metadata moves as
 * dictionaries keyed by EsxStorageDataObjectParams, with values typed as object, so each caller
 * must cast according to the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.Base;
using Directory=System.IO.Directory;


namespace Jalderia.ObjectModel.DataStorage.Addon
{
    /// <summary>
    /// Members count up from 0 in declared order, so inserting one in the middle shifts every later
    /// value and changes any integer key already stored or serialized.
    /// </summary>
    public enum EsxStorageDataObjectParams
    {
        /// <summary>
        /// MORef identifier (VMware internal object reference)
        /// </summary>        
        VmMorefId = 0,
        VmName,
        VmInstanceUuid,
        VmNameSuffix,
        VmExists,
        ActualVmName,
        SnapshotMorefId,
        SnapshotName,
        DiskUuid,
        DiskPath,
        OriginalDiskUuid,
        ServerUuid,
        TestVmMorefId,
        TestVmName,
        TestVmInstanceUuid
    }


    public interface IEsxStorageAddon : IJalderiaStorageAddon
    {
        [AllowedRole(Permission.Read)]
        bool GetDataObjectInfo(Guid[] path, out IDictionary<EsxStorageDataObjectParams, object> data);


        bool CheckConsistency(Guid catalogId, IEnumerable<Guid> sessionIds, out IEnumerable<Guid> corruptedSessionIds);

        /// <summary>
        /// Returns three out strings for one stream of one item in a session, rather than a
        /// metadata dictionary.
        /// </summary>
        [AllowedRole(Permission.Read)]
        void GetAssociatedDisk(Guid catalogId, Guid sessionId, Guid itemId, Guid streamId,
            out String diskUuid, out String diskBackingHostFile, out String originalDiskUuid);

        /// <summary>
        /// SetClonedSessionMetadata and GetClonedSessionMetadata work on the same catalog and
        /// session ids and the same dictionary shape.
        /// </summary>
        void SetClonedSessionMetadata(Guid catalogId, Guid sessionId, IDictionary<EsxStorageDataObjectParams, object> data);
        [AllowedRole(Permission.Read)]
        IDictionary<EsxStorageDataObjectParams, object> GetClonedSessionMetadata(Guid catalogId, Guid sessionId);

        [AllowedRole(Permission.Read)]
        bool GetSessionSnapshotId(Guid catalogId, Guid sessionId, out string snapshotId);
    }
}
