/*
 * Manages stream records that belong to items in a catalog, and every member takes the catalog id
 * first. Streams can be created, copied, deleted, completed, and given properties and a Hash. They
 * can be listed per item or as child streams of another stream. DataStreamFile entries are read
 * and added by catalog, session, item and stream id, in that order. Meta streams are written from,
 * and read back as, JalderiaMetaItemInfo sequences. Lookups are ReadOnly and changing members
 * BackupRestore.
 */
using System;
using System.Collections;
using Jalderia.Base;
using Jalderia.Base.Storage;
using Jalderia.Base.Storage.Hash;
using Jalderia.Common.Security;
using System.Collections.Generic;

namespace Jalderia.Common
{
    public interface IJalderiaDataStreamManager
    {
        [AllowedRole(Permission.BackupRestore)]
        void CreateStream(Guid catalogId, ref JalderiaDataStreamInfo streamInfo);

        [AllowedRole(Permission.BackupRestore)]
        void CopyStream(Guid catalogId, ref JalderiaDataStreamInfo streamInfo);
        
        /// <summary>
        /// This overload of CreateStream adds the parent's BackupType. Both overloads take the info
        /// by ref, so values assigned by the implementation reach the caller.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        void CreateStream(Guid catalogId, ref JalderiaDataStreamInfo streamInfo, BackupType parentBackupType);
        
        [AllowedRole(Permission.ReadOnly)]
        bool GetStream(Guid catalogId, ref JalderiaDataStreamInfo streamInfo);

        [AllowedRole(Permission.BackupRestore)]
        void DeleteStream(Guid catalogId, Guid streamId);

        [AllowedRole(Permission.BackupRestore)]
        void UpdateStreamProperties(Guid catalogId, Guid streamId, Hashtable properties);

        [AllowedRole(Permission.BackupRestore)]
        void CompleteStream(Guid catalogId, Guid streamId);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaDataStreamInfo> EnumStreams(Guid catalogId, Guid itemId);

        [AllowedRole(Permission.ReadOnly)]
        bool IsCompletedStream(Guid catalogId, Guid streamId);

        [AllowedRole(Permission.ReadOnly)]
        bool GetLastStream(Guid catalogId, BackupType backupType, string[] itemPath, 
                           string itemName, string streamName, out JalderiaDataStreamInfo streamInfo);
        [AllowedRole(Permission.ReadOnly)]
        JalderiaDataStreamInfo[] GetChildStreams(Guid catalogId, Guid streamId);

        [AllowedRole(Permission.ReadOnly)]
        IEnumerable<DataStreamFile> GetStreamFiles(Guid catalogId, Guid sessionId,
                                                    Guid itemId, Guid streamId);

        /// <summary>
        /// CreateStreamFile takes a DataStreamFile and also returns one, so the implementation's
        /// result reaches the caller through the return value.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        DataStreamFile CreateStreamFile(Guid catalogId, Guid sessionId,
                                        Guid itemId, Guid streamId, DataStreamFile file);

        [AllowedRole(Permission.BackupRestore)]
        JalderiaDataStreamInfo CreateMetaStream(Guid catalogId, Guid itemId, string streamName,
                                            IEnumerable<JalderiaMetaItemInfo> metaItems);

        [AllowedRole(Permission.ReadOnly)]
        IEnumerable<JalderiaMetaItemInfo> ReadMetaStream(Guid catalogId, Guid streamId);


        [AllowedRole(Permission.BackupRestore)]
        void SetStreamHash(Guid catalogId, Guid sessionId, Guid itemId, Guid streamId, Hash hash);
    }
}
