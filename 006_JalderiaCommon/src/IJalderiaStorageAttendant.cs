using System;
using System.Collections.Generic;
using System.Collections;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    /// <summary>
    /// Временный явный сервер хранилищ.
    /// </summary>
    [RemotingShareInterface]
    [Obsolete("Use Jalderia.ObjectModel.IStorageAttendant or Jalderia.ObjectMode.ITemporaryStorageAttendant")]
    public interface IJalderiaStorageAttendant
    {
        /// <summary>
        /// Получение уже открытого хранилища.
        /// </summary>
        /// <param name="storageId">Идентификатор хранилища.</param>
        /// <returns>Объект хранилища или null, если хранилище не было открыто.</returns>
        [AllowedRole(Permission.ReadOnly)]
        IJalderiaStorage GetStorage(Guid storageId);

        /// <summary>
        /// Builds a location address for the given medium from the supplied properties.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        IJalderiaLocationAddressBuilder GetStorageAddressBuilder(
            JalderiaStorageMediumType type, Hashtable properties);

        /// <summary>
        /// Same as the overload above, with explicit credentials for the location.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        IJalderiaLocationAddressBuilder GetStorageAddressBuilder(
            JalderiaStorageMediumType type, Hashtable properties, JalderiaCredential credential);

        /// <summary>
        /// Import carries no AllowedRole attribute.
        /// </summary>
        IJalderiaStorage ImportStorage(JalderiaStorageInfo storageInfo);

        /// <summary>
        /// Locates storages at the specified path.
        /// </summary>
        /// <param name="path">
        /// Path that should be searched for storages.
        /// </param>
        /// <param name="recursive">
        /// Specifies whether to search directory tree recursively.
        ///</param>
        [AllowedRole(Permission.ReadOnly)]
        IEnumerable<StorageLocation> LocateStorage(JalderiaStorageMediumType mediumType, string path, bool recursive, Hashtable properties);

        /// <summary>
        /// Same search as the overload above, with explicit credentials.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        IEnumerable<StorageLocation> LocateStorage(
            JalderiaStorageMediumType mediumType, string path, bool recursive, Hashtable properties, JalderiaCredential credential);

        /// <summary>
        /// Disposing the returned handle releases the temporary storage identified by storageId.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        [Obsolete("Use Jalderia.ObjectModel.StorageAttendant.ITemporaryStorageAttendant.GetTemporaryStorage instead")]
        IDisposable CreateTemporaryStorage(JalderiaStorageInfo storageInfo, string passPhrase, out Guid storageId);

        /// <summary>
        /// Создает временный IJalderiaStorage, который опирается на существующее хранилище.
        /// Удаление временного хранилища не ведет к удалению реального хранилища (как бы оно ни было открыто).
        /// В отличие от CreateTemporaryStorage, не создает хранилища.
        /// </summary>
        /// <param name="storageInfo">Информация о хранилище.</param>
        /// <param name="readOnly">Должно ли хранилище быть открыто только для чтения.</param>
        /// <param name="storageId">Идентификатор открытого хранилища.</param>
        /// <returns>Временный объект хранилища.</returns>
        [Obsolete("Use Jalderia.ObjectModel.StorageAttendant.ITemporaryStorageAttendant.GetTemporaryStorage instead")]
        [AllowedRole(Permission.BackupRestore)]
        IDisposable OpenTemporaryStorage(JalderiaStorageInfo storageInfo, bool readOnly, out Guid storageId);

        /// <summary>
        /// Looks up a temporary storage by the id returned from Create or OpenTemporaryStorage.
        /// </summary>
        [AllowedRole(Permission.BackupRestore)]
        IJalderiaStorage GetTemporaryStorage(Guid storageId);

        /// <summary>
        /// Still callable, but the compiler warns on every use.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        [Obsolete("No longer supported because too cumbersome and may have backsides effects " +
                  "(old realization - init TemproraryStorage and catch specific exception - do this by your own risk if needed)")]
        bool ValidateStoragePassphrase(JalderiaStorageInfo storageInfo, string passphrase);

        /// <summary>
        /// Non-throwing form of GetTemporaryStorage. Returns false when no storage is found.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        bool TryGetTemporaryStorage(Guid storageId, out IJalderiaStorage storage);

        /// <summary>
        /// Returns nothing, so any problem found has to surface as an exception.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        void ValidateStorage(IJalderiaStorage storage);
    }
}
