/*
 * Creates, updates, deletes, reads and lists catalog records described by JalderiaDataCatalogInfo,
 * and sets an archive catalog's state. Lookups and enumerations are marked ReadOnly and every
 * changing member BackupRestore.
 */
using System;

using Jalderia.Base;
using Jalderia.Base.Storage;
using Jalderia.Common.Security;
using System.Collections.Generic;

namespace Jalderia.Common
{
    public interface IJalderiaDataCatalogManager
    {
        /// <summary>
        /// The info is passed by ref, so whatever the implementation assigns to it reaches the
        /// caller after the call. UpdateCatalog and GetCatalog use the same pattern.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        void CreateCatalog(ref JalderiaDataCatalogInfo catalogInfo);

        [AllowedRole(Permission.BackupRestore)]
        bool UpdateCatalog(ref JalderiaDataCatalogInfo catalogInfo);

        [AllowedRole(Permission.BackupRestore)]
        void DeleteCatalog(Guid catalogId);

        [AllowedRole(Permission.ReadOnly)]
        bool GetCatalog(ref JalderiaDataCatalogInfo catalogInfo);

        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaDataCatalogInfo> EnumCatalogs();

        [AllowedRole(Permission.BackupRestore)]
        void SetArchiveCatalogState(Guid archiveCatalogId, ArchiveCatalogState newState);
    }
}   
