/*
 * Declares item storage within a catalog: every call takes the catalog id first, items are created
 * and read through ref DataItem so the implementation can fill in fields, and CompleteItem closes
 * an item to later writes, which IsCompletedItem reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Jalderia.Common.Security;


namespace Jalderia.ObjectModel.DataStorage
{
    public interface IDataItemManager
    {
        void CreateItem( Guid catalogId, ref DataItem item );

        [AllowedRole(Permission.Read)]
        bool GetItem( Guid catalogId, ref DataItem item );
        
        void DeleteItem( Guid catalogId, Guid itemId );

        /// <summary>
        /// Properties arrive as an untyped Hashtable, so key names and value types follow the
        /// caller's convention.
        /// </summary>
        void UpdateItemProperties( Guid catalogId, Guid itemId, Hashtable properties );

        // complete-item methods are different from regular methods creating items
        // used to declare that item is complete, no other writes are allowed

        void CompleteItem( Guid catalogId, Guid itemId );

        [AllowedRole( Permission.Read )]
        IEnumerable<DataItem> EnumSessionItems( Guid catalogId, Guid sessionId );

        [AllowedRole( Permission.Read )]
        IEnumerable<DataItem> EnumItems( Guid catalogId, Guid parentId );

        [AllowedRole( Permission.Read )]
        bool GetLastItem( Guid catalogId, bool full, string[] path, string name, out DataItem item );

        [AllowedRole(Permission.Read)]
        bool IsCompletedItem(Guid catalogId, Guid itemId);

        void MarkBuriedItems( Guid catalogId, string[] parent, string[] names, bool final );
    }

}
