/*
 * Manages backup session records inside a catalog, and every member takes the catalog id first.
 * Sessions can be created, copied, cloned, deleted, completed, archived and given properties.
 * ReplicateSession and RepairSession also receive the session's item and stream records as
 * sequences. Queries find sessions by id, by item path and name, by backup type or by time, and
 * return parent sessions and VssWriterInfo records. Lookups are ReadOnly and changing members
 * BackupRestore.
 */
using System;
using System.Collections;
using System.Data.Common;

using Jalderia.Base;
using Jalderia.Base.Storage;
using Jalderia.Base.Vss;
using Jalderia.Common.Security;

using System.Collections.Generic;

namespace Jalderia.Common
{
    public interface IJalderiaDataSessionManager
    {
        [AllowedRole(Permission.BackupRestore)]
        void CreateSession(Guid catalogId, ref JalderiaDataSessionInfo sessionInfo);
        
        [AllowedRole(Permission.BackupRestore)]
        void CopySession(Guid catalogId, ref JalderiaDataSessionInfo sessionInfo);

        /// <summary>
        /// Items and streams are passed as IEnumerable, so a lazily built sequence is evaluated
        /// only when the implementation enumerates it.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        void ReplicateSession(Guid catalogId, ref JalderiaDataSessionInfo sessionInfo,
            IEnumerable<JalderiaDataItemInfo> items, IEnumerable<JalderiaDataStreamInfo> streams);

        [AllowedRole(Permission.BackupRestore)]
        void RepairSession(Guid catalogId, ref JalderiaDataSessionInfo sessionInfo,
            IEnumerable<JalderiaDataItemInfo> items, IEnumerable<JalderiaDataStreamInfo> streams);

        [AllowedRole(Permission.BackupRestore)]
        void SetSessionArchived(Guid catalogId, Guid sessionId, Guid archiveCatalogId, DateTime archivingTimeStamp, bool writeToMedium);
    
        [AllowedRole(Permission.ReadOnly)]
        JalderiaDataSessionInfo[] GetParentSessionsIds(Guid catalogId, Guid sessionId);
        
        [AllowedRole(Permission.ReadOnly)]
        bool GetSession(Guid catalogId, ref JalderiaDataSessionInfo sessionInfo);
        
        [AllowedRole(Permission.BackupRestore)]
        void DeleteSession(Guid catalogId, Guid seesionId);

        [AllowedRole(Permission.BackupRestore)]
        void DeleteSession(Guid catalogId, Guid sessionId, bool removeEmptyCatalog);

        [AllowedRole(Permission.BackupRestore)]
        void UpdateSessionProperties(Guid catalogId, Guid sessionId, Hashtable properties);

        /// <summary>
        /// This overload adds taskTiming and taskAktivityId as nullable values, so callers can pass
        /// null for either.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        void UpdateSessionProperties(Guid catalogId, Guid sessionId, Hashtable properties,
                                     DateTime? taskTiming, Guid? taskAktivityId);
        
        [AllowedRole(Permission.BackupRestore)]
        void CompleteSession(Guid catalogId, Guid sessionId, ISessionCompleteHandler handler);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaDataSessionInfo> EnumItemSessions(Guid catalogId, string[] path, string name);
        
        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaDataSessionInfo> EnumSessions(Guid catalogId);
        
        [AllowedRole(Permission.ReadOnly)]
        bool IsCompletedSession(Guid catalogId, Guid sessionId);
        
        /// <summary>
        /// GetLastSession, GetLastCompletedSession and GetLastCompletedSessionByTime return a bool
        /// and deliver the session through out. Because of that, sessionInfo is always assigned
        /// when the call returns normally, even when the bool is false.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        bool GetLastSession(Guid catalogId, BackupType backupType, out JalderiaDataSessionInfo sessionInfo);

        [AllowedRole(Permission.ReadOnly)]
        bool GetLastCompletedSession(Guid catalogId, BackupType backupType, out JalderiaDataSessionInfo sessionInfo);

        [AllowedRole(Permission.ReadOnly)]
        bool GetLastCompletedSessionByTime(Guid catalogId, DateTime creationTime, out JalderiaDataSessionInfo sessionInfo);
        
        /// <summary>
        /// The new session's id is returned through clonedSessionId rather than as the method
        /// result.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        void CloneSession(Guid catalogId, Guid sessionId, out Guid clonedSessionId);

        [AllowedRole(Permission.ReadOnly)]
        List<Guid> EnumSessionIds(Guid catalogId);

        [AllowedRole(Permission.ReadOnly)]
        IEnumerable<VssWriterInfo> GetVssMetaInfo(Guid catalogId, Guid sessionId);
    }
}
