/*
 * Manages item records inside a catalog, and every member takes the catalog id as its first
 * argument, followed by an item id, a parent id, a session id or a path of name segments. Items
 * can be created, copied, read, deleted, given properties, completed and marked buried. They can
 * be listed by parent, by session, or by path within a task timing window. Lookups are marked
 * ReadOnly and changing members BackupRestore.
 */
using System;
using System.Collections;
using Jalderia.Base;
using Jalderia.Base.Storage;
using Jalderia.Common.Security;
using System.Collections.Generic;

namespace Jalderia.Common
{
    public interface IJalderiaDataItemManager
    {
        [AllowedRole(Permission.BackupRestore)]
        void CreateItem(Guid catalogId, ref JalderiaDataItemInfo itemInfo);

        [AllowedRole(Permission.BackupRestore)]
        void CopyItem(Guid catalogId, ref JalderiaDataItemInfo itemInfo);
                
        [AllowedRole(Permission.ReadOnly)]
        bool GetItem(Guid catalogId, ref JalderiaDataItemInfo itemInfo);

        [AllowedRole(Permission.BackupRestore)]
        void DeleteItem(Guid catalogId, Guid itemId);

        /// <summary>
        /// Properties travel in a non-generic Hashtable, so both keys and values are typed only as
        /// object.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        void UpdateItemProperties(Guid catalogId, Guid itemId, Hashtable properties);

        [AllowedRole(Permission.BackupRestore)]
        void CompleteItem(Guid catalogId, Guid itemId);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaDataItemInfo> EnumSessionItems(Guid catalogId, Guid sessionId);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaDataItemInfo> EnumItems(Guid catalogId, Guid parentId);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaDataItemInfo> EnumItems(Guid catalogId, string[] path, DateTime taskTimingBegin, DateTime taskTimingEnd);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaDataItemInfo> EnumLastItems(Guid catalogId, string[] path, DateTime taskTimingBegin, DateTime taskTimingEnd);
        
        /// <summary>
        /// The item comes back through an out parameter, so the implementation must assign itemInfo
        /// whenever it returns normally, whatever the bool result says.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        bool GetLastItem(Guid catalogId, BackupType backupType, string[] path, string name, out JalderiaDataItemInfo itemInfo);

        [AllowedRole(Permission.ReadOnly)]
        bool IsCompletedItem(Guid catalogId, Guid itemId);

        [AllowedRole(Permission.BackupRestore)]
        void MarkBuriedItems(Guid catalogId, string[] parent, string[] names, bool final);
    }
}
