/*
 * Describes one backup session and controls how it is stored. GetObjectData writes every field
 * under a key equal to its name, and the serialization constructor reads the same keys back
 * through SerializationHelpers. Unlike the catalog info, every key is written without conditions,
 * including the obsolete archived flag. Fields marked IgnoreFieldOnCompare are left out when
 * JalderiaStructureComparer checks two sessions. Collection fields such as properties,
 * archiveCatalogList and MetadataInnerItems are skipped there anyway, because they implement
 * IDictionary or IList. GetLogId gives a short label for log messages.
 */
using System;
using Jalderia.Base;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using BackupType = Jalderia.Base.Storage.BackupType;
using CheckCode = Jalderia.Base.Storage.CheckCode;

namespace Jalderia.Common
{
    /// <summary>
    /// Структура с общей информацией о сессии
    /// </summary>
    [Serializable]
    [StorageDataVersion(2)]
    public struct JalderiaDataSessionInfo : ISerializable
    {
        /// <summary>
        /// Идентификатор сессии
        /// </summary>
        public Guid id;
        /// <summary>
        /// Идентификатор сессии-матери
        /// </summary>
        public Guid masterId;
        /// <summary>
        /// Идентификатор политики резервного копирования, в результате работы которой была создана сессия
        /// </summary>
        public Guid policyId;
        /// <summary>
        /// Название политики резервного копирования, в результате работы которой была создана сессия
        /// </summary>
        [IgnoreFieldOnCompare()]
        public string policyName;
        /// <summary>
        /// Компоненты, участвовавшие в создании сессии
        /// </summary>
        public JalderiaComponentFlag component;
        /// <summary>
        /// Расписание политики резервного копирования (в клиентском представлении), в момент времени согласно которому была запущена сессия
        /// </summary>
        public DateTime taskTiming;
        /// <summary>
        /// Тип резервной копии
        /// </summary>
        public BackupType backupType;
        /// <summary>
        /// Завершена ли сессия
        /// </summary>
        public bool completed;
        /// <summary>
        /// Атрибуты
        /// </summary>
        [IgnoreFieldOnCompare()]
        public Hashtable properties;
        /// <summary>
        /// Время создания
        /// </summary>
        public DateTime creationTime;
        /// <summary>
        /// Время завершения
        /// </summary>
        public DateTime completionTime;
        /// <summary>
        /// Удалена ли сессия
        /// </summary>
        public bool deleted;
        /// <summary>
        /// Были ли выполнены проверки
        /// </summary>
        [IgnoreFieldOnCompare()]
        [Obsolete]
        public bool archived;
        /// <summary>
        /// Состояние проверки
        /// </summary>
        [IgnoreFieldOnCompare()]
        public JalderiaCheckIntegrityState checkIntegrityState;
        /// <summary>
        /// Результат проверок
        /// </summary>
        [IgnoreFieldOnCompare()]
        public CheckCode checkResult;
        /// <summary>
        /// Режим проверок
        /// </summary>
        [IgnoreFieldOnCompare()]
        public CheckIntegrityMode checkIntegrityMode;
        /// <summary>
        /// Время проверок
        /// </summary>
        [IgnoreFieldOnCompare()]
        public DateTime checkIntegrityTime;
        /// <summary>
        /// Размер, в байтах
        /// </summary>
        [IgnoreFieldOnCompare()]
        public long Size;
        /// <summary>
        /// Имя файла в хранилище содержащего метаданные сессии
        /// </summary>
        [IgnoreFieldOnCompare()]
        public string MetadataPathname;
        /// <summary>
        /// Список архивов: архив - время создания
        /// </summary>
        public IDictionary<Guid, DateTime> archiveCatalogList;
        /// <summary>
        /// Виртуализация сессии
        /// </summary>
        public SessionVirtualization virtualization;
        /// <summary>
        /// Список вложенных объектов
        /// </summary>
        [IgnoreFieldOnCompare()]
        public Guid[] MetadataInnerItems;
        /// <summary>
        /// Версия хранилища
        /// </summary>
        [IgnoreFieldOnCompare()]
        public int storageVersion;
        /// <summary>
        /// Версия компонента
        /// </summary>
        [IgnoreFieldOnCompare()]
        public int componentVersion;
        /// <summary>
        /// Версия Jalderia, в котором создана структура
        /// </summary>
        [IgnoreFieldOnCompare()]
        public string jalderiaVersion;

        #region Методы
        /// <summary>
        /// Получить идентификатор сессии для логгирования
        /// </summary>
        public string GetLogId()
        {
            // Labels the session by its creation time rather than by a name. The time is formatted
            // with the current culture, so the same session can give different text under
            // different cultures.
            return string.Format("{0} ({1})", creationTime, id);
        }
        
        #endregion

        #region ISerializable methods

        /// <summary>
        /// Serialization constructor used by the formatter. It reads each field by the key that
        /// GetObjectData writes. A field added to the struct needs a matching key here and in
        /// GetObjectData, or it is not carried through serialization.
        /// </summary>
        public JalderiaDataSessionInfo(SerializationInfo info, StreamingContext context)
        {
            // Setting the whole struct to default meets the rule that a struct constructor assigns
            // every field, and it starts each field at zero or null before the reads.
            this = default(JalderiaDataSessionInfo);
            // The keys present in the stream are listed once, and that list is passed to each
            // lookup below.
            var enumKeys = SerializationHelpers.EnumKeys(info);
            id = SerializationHelpers.GetValueOrDefault<Guid>(info, "id", enumKeys);
            masterId = SerializationHelpers.GetValueOrDefault<Guid>(info, "masterId", enumKeys);
            policyId = SerializationHelpers.GetValueOrDefault<Guid>(info, "policyId", enumKeys);
            // policyName is ignored on compare, but it is still written and read, so it survives a
            // round trip.
            policyName = SerializationHelpers.GetValueOrDefault<string>(info, "policyName", enumKeys);
            component = SerializationHelpers.GetValueOrDefault<JalderiaComponentFlag>(info, "component", enumKeys);
            taskTiming = SerializationHelpers.GetValueOrDefault<DateTime>(info, "taskTiming", enumKeys);
            backupType = SerializationHelpers.GetValueOrDefault<BackupType>(info, "backupType", enumKeys);
            completed = SerializationHelpers.GetValueOrDefault<bool>(info, "completed", enumKeys);
            properties = SerializationHelpers.GetValueOrDefault<Hashtable>(info, "properties", enumKeys);
            // creationTime and completionTime are compared, but the comparer treats DateTime
            // values within one second of each other as equal.
            creationTime = SerializationHelpers.GetValueOrDefault<DateTime>(info, "creationTime", enumKeys);
            completionTime = SerializationHelpers.GetValueOrDefault<DateTime>(info, "completionTime", enumKeys);
            deleted = SerializationHelpers.GetValueOrDefault<bool>(info, "deleted", enumKeys);
            // The obsolete archived flag is still read and written, which keeps its key present in
            // stored data.
            archived = SerializationHelpers.GetValueOrDefault<bool>(info, "archived", enumKeys);
            // checkIntegrityState, checkResult, checkIntegrityMode and checkIntegrityTime are all
            // ignored on compare. A session whose only change is its check outcome therefore still
            // compares equal to its earlier copy.
            checkIntegrityState = SerializationHelpers.GetValueOrDefault<JalderiaCheckIntegrityState>(info, "checkIntegrityState", enumKeys);
            checkResult = SerializationHelpers.GetValueOrDefault<CheckCode>(info, "checkResult", enumKeys);
            checkIntegrityMode = SerializationHelpers.GetValueOrDefault<CheckIntegrityMode>(info, "checkIntegrityMode", enumKeys);
            checkIntegrityTime = SerializationHelpers.GetValueOrDefault<DateTime>(info, "checkIntegrityTime", enumKeys);
            Size = SerializationHelpers.GetValueOrDefault<long>(info, "Size", enumKeys);
            MetadataPathname = SerializationHelpers.GetValueOrDefault<string>(info, "MetadataPathname", enumKeys);
            // archiveCatalogList maps an archive's Guid to its creation time. The dictionary is
            // read back as a whole object, not entry by entry.
            archiveCatalogList = SerializationHelpers.GetValueOrDefault<IDictionary<Guid, DateTime>>(info, "archiveCatalogList", enumKeys);
            virtualization = SerializationHelpers.GetValueOrDefault<SessionVirtualization>(info, "virtualization", enumKeys);
            // MetadataInnerItems is read as a plain Guid array. The comparer skips arrays, so
            // differences in inner items never make two sessions unequal.
            MetadataInnerItems = SerializationHelpers.GetValueOrDefault<Guid[]>(info, "MetadataInnerItems", enumKeys);
            storageVersion = SerializationHelpers.GetValueOrDefault<int>(info, "storageVersion", enumKeys);
            componentVersion = SerializationHelpers.GetValueOrDefault<int>(info, "componentVersion", enumKeys);
            jalderiaVersion = SerializationHelpers.GetValueOrDefault<string>(info, "jalderiaVersion", enumKeys);
        }

        #region ISerializable Members

        /// <summary>
        /// Writes every field, null or default, under the same key names the constructor reads.
        /// Nothing here depends on a condition, unlike the catalog's nullable timestamps.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Each value is stored with its declared type, so enums and Guids go in as their own
            // types.
            info.AddValue("id", id, typeof(Guid));
            info.AddValue("masterId", masterId, typeof(Guid));
            info.AddValue("policyId", policyId, typeof(Guid));
            info.AddValue("policyName", policyName, typeof(string));
            info.AddValue("component", component, typeof(JalderiaComponentFlag));
            info.AddValue("taskTiming", taskTiming, typeof(DateTime));
            info.AddValue("backupType", backupType, typeof(BackupType));
            info.AddValue("completed", completed, typeof(bool));
            info.AddValue("properties", properties, typeof(Hashtable));
            info.AddValue("creationTime", creationTime, typeof(DateTime));
            info.AddValue("completionTime", completionTime, typeof(DateTime));
            info.AddValue("deleted", deleted, typeof(bool));
            info.AddValue("archived", archived, typeof(bool));
            info.AddValue("checkIntegrityState", checkIntegrityState, typeof(JalderiaCheckIntegrityState));
            info.AddValue("checkResult", checkResult, typeof(CheckCode));
            info.AddValue("checkIntegrityMode", checkIntegrityMode, typeof(CheckIntegrityMode));
            info.AddValue("checkIntegrityTime", checkIntegrityTime, typeof(DateTime));
            info.AddValue("Size", Size, typeof(long));
            info.AddValue("MetadataPathname", MetadataPathname, typeof(string));
            // The dictionary is stored as the actual instance behind the interface, so its
            // concrete class must be serializable.
            info.AddValue("archiveCatalogList", archiveCatalogList, typeof(IDictionary<Guid, DateTime>));
            info.AddValue("virtualization", virtualization, typeof(SessionVirtualization));
            info.AddValue("MetadataInnerItems", MetadataInnerItems, typeof(Guid[]));
            info.AddValue("storageVersion", storageVersion, typeof(int));
            info.AddValue("componentVersion", componentVersion, typeof(int));
            info.AddValue("jalderiaVersion", jalderiaVersion, typeof(string));
        }
        #endregion
        #endregion

    }
}
