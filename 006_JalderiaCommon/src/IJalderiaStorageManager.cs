using System;
using System.Collections.Generic;
using Jalderia.Base.Storage;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    /// <summary>
    /// Remotely shared storage registry. AddStorage and RemoveStorage carry no AllowedRole
    /// attribute.
    /// </summary>
    [RemotingShareInterface]
    public interface IJalderiaStorageManager
    {
        /// <summary>
        /// Raised whenever a storage description changes.
        /// </summary>
        [AllowedRole(Permission.ReadOnly)]
        event EventHandler<ChangedEventArgs<JalderiaStorageInfo>> StorageChanged;

        /// <summary>
        /// Создает новое хранилище.
        /// </summary>
        /// <param name="storageInfo">Информация о хранилище. Должна содержать переменную адреса.
        /// При успешном завершении в этом же класса будет заполнено поля id и psUniqueId </param>
        void AddStorage(ref JalderiaStorageInfo storageInfo);

        /// <summary>
        /// Производит изменение заданного хранилища.
        /// </summary>
        /// <param name="storageInfo">Новая информация по хранилищу. Если один из её элементов равен null, он не будет изменяться.</param>
        /// <returns>True, если хранилище было изменено.</returns>
        [AllowedRole(Permission.Administrator)]
        bool UpdateStorage(ref JalderiaStorageInfo storageInfo);

        /// <summary>
        /// Получение информации о хранилище.
        /// </summary>
        /// <param name="storageInfo">Информация о хранилище. Должна содержать одно из полей id, psUniqueId или type и address.</param>
        /// <returns>True, если хранилище было найдено.</returns>
        [AllowedRole(Permission.ReadOnly)]
        bool GetStorage(ref JalderiaStorageInfo storageInfo);

        /// <summary>
        /// Удаление описания хранилища.
        /// </summary>
        /// <param name="storageId">Идентификатор хранилища.</param>
        /// <remarks> Обязательно проверьте возвращаемое значение, if some error occured, it may return false, 
        /// and then you might roll back your actions</remarks>
        bool RemoveStorage(Guid storageId);

        /// <summary>
        /// Возвращает список корневых хранилищ.
        /// </summary>
        /// <returns>Список хранилищ.</returns>
        [AllowedRole(Permission.ReadOnly)]
        JalderiaStorageInfo[] EnumStorages();

        /// <summary>
        /// Получение списка хранилищ, удовлетворяющего фильтру и отсортированного в определённом порядке.
        /// </summary>
        /// <param name="filters">Фильтрующее SQL выражение.</param>
        /// <param name="orders">Сортирующее SQL выражение</param>
        /// <returns>Список хранилищ.</returns>
        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaStorageInfo> EnumStorages(String filters, String orders);

        /// <summary>
        /// Перечисляет все хранилища, ассоциированные с заданной рабочей станцией.
        /// </summary>
        /// <param name="computerId">Идентификатор рабочей станции.</param>
        /// <returns>Список хранилищ, ассоциированных с заданной рабочей станцией.</returns>
        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaStorageInfo> EnumComputerStorages(Guid computerId);

        /// <summary>
        /// Устанавливает флаг storage.state, при ошибке устанавливает storage.problem_code = code, 
        /// при успешном выполнении storage.problem_code = code если code не NONE
        /// </summary>
        void SetStorageState(Guid storageId, StorageState state, bool clear, StorageStateChangeOptions flag);

        /// <summary>
        /// Same as the overload above, with an explicit problem code.
        /// </summary>
        void SetStorageState(Guid storageId, StorageState state, CheckCode problemCode, bool clear, StorageStateChangeOptions flag);

        /// <summary>
        /// Marks the storage as taken by the given task.
        /// </summary>
        void SetStorageCaptured(Guid storageId, Guid taskId); 
    }
}
