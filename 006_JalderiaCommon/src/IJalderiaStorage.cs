using System.Collections.Generic;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    /// <summary>
    /// Обращаться к методам хранилища можно только при наличии активного аутентификатора.
    /// В противном случае все методы хранилища будут бросать исключения.
    /// </summary>
    public interface IJalderiaStorage : IJalderiaDataSessionManager
    {
        /// <summary>
        /// Read-only description of this storage.
        /// </summary>
        JalderiaStorageInfo StorageInfo
        {
            [AllowedRole(Permission.ReadOnly)]
            get;
        }

        /// <remarks> This parameter is a part of IJalderiaStorage to allow checking
        /// password after it has been changed. Storage equality is defined by
        /// its root address while StorageOptions can be changed independently. </remarks>
        JalderiaStorageOptions StorageOptions
        {
            [AllowedRole(Permission.ReadOnly)]
            get;
        }

        /// <summary>
        /// Attendant this storage was obtained from.
        /// </summary>
        IJalderiaStorageAttendant StorageAttendant
        {
            [AllowedRole(Permission.ReadOnly)]
            get;
        }

        //////
        // Методы работы с аддонами.
        //////

        [AllowedRole(Permission.ReadOnly)]
        void GetStorageStatistics(out JalderiaStorageStatistics statistics);

        /// <summary>
        /// Returns the addon registered for the given type.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        IJalderiaStorageAddon GetStorageAddon(JalderiaStorageAddonType addonType);

        /// <summary>
        /// Registration carries no AllowedRole attribute.
        /// </summary>
        void RegisterStorageAddon(JalderiaStorageAddonType addonType, IJalderiaStorageAddon addon);

        /// <summary>
        /// Free and total space are returned as long counts.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        long GetFreeSpace();

        [AllowedRole(Permission.ReadOnly)]
        long GetTotalSpace();

        #region Finding and comparing

        /// <summary>
        /// Lists the catalogs currently present on the storage.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        IEnumerable<ArchiveCatalog> GetActualArchiveCatalogList();

        /// <summary>
        /// Compares against another storage description. Requires BackupRestore even though it only
        /// reads.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        bool IsSimilarStorage(JalderiaStorageInfo comparingStorageInfo);
        #endregion
    }
}
