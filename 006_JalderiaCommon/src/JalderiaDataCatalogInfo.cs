/*
 * Describes a data catalog and its history as serializable records. LineageStorage copies a
 * storage's identity, ArchiveCatalog describes one archive made from a catalog, and
 * JalderiaDataCatalogInfo gathers the catalog's identity, counters, lineage and archive lists. The
 * catalog struct controls its own serialization: GetObjectData writes each field under a key equal
 * to its name, and the serialization constructor reads the same keys back, so these keys are the
 * stored format. Fields marked IgnoreFieldOnCompare are skipped by
 * JalderiaStructureComparer.CompareBaseFields, which compares the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Jalderia.Base;
using StorageState = Jalderia.Base.Storage.DataCatalogState;
using CheckCode = Jalderia.Base.Storage.CheckCode;
using ContentType = Jalderia.Base.Storage.ContentType;

namespace Jalderia.Common
{
    /// <summary>
    /// Snapshot of a storage's identity, taken at construction time from JalderiaStorageInfo.
    /// </summary>
    [Serializable]
    public class LineageStorage
    {
        public Guid StorageId;
        public string StorageName;
        public JalderiaStorageMediumType MediumType;
        public string Address;

        /// <summary>
        /// The parameterless constructor leaves every field at its default: an empty Guid, null
        /// strings and the zero medium type.
        /// </summary>
        public LineageStorage() { }

        /// <summary>
        /// Copies id, name, medium type and address one by one, so reassigning fields of the source
        /// later does not change this object.
        /// </summary>
        public LineageStorage(JalderiaStorageInfo baseStorageInfo)
        {
            StorageId = baseStorageInfo.id;
            StorageName = baseStorageInfo.name;
            MediumType = baseStorageInfo.mediumType;
            Address = baseStorageInfo.address;
        }
    }

    /// <summary>
    /// Record of one archive taken from a catalog. SourceCatalogId names the catalog it came from,
    /// ArchiveStorage is a snapshot of where it was placed, and State, Error, TaskId and
    /// ModificationTime track the operation. Instances are carried in
    /// JalderiaDataCatalogInfo.ArchiveCatalogList.
    /// </summary>
    [Serializable]
    public class ArchiveCatalog
    {
        public Guid SourceCatalogId;
        public LineageStorage ArchiveStorage;
        public Guid ArchiveCatalogId;
        public Jalderia.Base.Storage.ArchiveCatalogState State;
        public Exception Error;
        public Guid TaskId;
        public DateTime ModificationTime;
    }

    /// <summary>
    /// Структура с общей информацией о хранилище
    /// </summary>
    [Serializable]
    [StorageDataVersion(2)]
    public struct JalderiaDataCatalogInfo : ISerializable
    {
        /// <summary>
        /// Идентификатор хранилища
        /// </summary>
        public Guid id;
        /// <summary>
        /// Название
        /// </summary>
        public string name;
        /// <summary>
        /// Время создания
        /// </summary>
        public DateTime creationTime;
        /// <summary>
        /// Время последнего изменения
        /// </summary>
        [IgnoreFieldOnCompare()]
        public DateTime modificationTime;
        /// <summary>
        /// Состояние хранилища
        /// </summary>
        [IgnoreFieldOnCompare()]
        public Jalderia.Base.Storage.DataCatalogState state;

        /// <summary>
        /// Компоненты
        /// </summary>
        public JalderiaComponentFlag Component;
        
        /// <summary>
        /// Время последней сессии
        /// </summary>
        [IgnoreFieldOnCompare()]
        public DateTime? LastSessionTime;
        /// <summary>
        /// Количество сессий
        /// </summary>
        [IgnoreFieldOnCompare()]
        public long SessionCount;
        /// <summary>
        /// Занимаемое пространство, в байтах
        /// </summary>
        [IgnoreFieldOnCompare()]
        public long Size;
        
        /// <summary>
        /// Путь к метаданным в хранилище 
        /// </summary>
        [IgnoreFieldOnCompare()]
        public string MetadataPathname;

        /// <summary>
        /// Атрибуты
        /// </summary>
        public Hashtable properties;

        /// <summary>
        /// Идентификатор хранилища-источника
        /// </summary>
        [IgnoreFieldOnCompare()]
        public Guid OriginId;

        /// <summary>
        /// Snapshots of storages linked to this catalog. The field is not marked
        /// IgnoreFieldOnCompare, yet the comparer skips any value that implements IList or
        /// IDictionary, so a list or array stored here takes no part in comparison.
        /// </summary>
        public IEnumerable<LineageStorage> LineageStorages;

        /// <summary>
        /// Список архивов
        /// </summary>
        public IEnumerable<ArchiveCatalog> ArchiveCatalogList;

        /// <summary>
        /// Виртуализация сессий хранилища
        /// </summary>
        public SessionVirtualization virtualization;

        /// <summary>
        /// Версия хранилища
        /// </summary>
        [IgnoreFieldOnCompare()]
        public int storageVersion;
       
        /// <summary>
        /// Версия Jalderia, в котором создана структура
        /// </summary>
        [IgnoreFieldOnCompare()]
        public string jalderiaVersion;
        /// <summary>
        /// Результат проверки хранилища
        /// </summary>
        [IgnoreFieldOnCompare()]
        public CheckCode checkResult;
        
        /// <summary>
        /// Время последнего изменения в сессиях
        /// </summary>
        [IgnoreFieldOnCompare()]
        public DateTime? lastSessionModificationTime;
     
        /// <summary>
        /// Тип контента
        /// </summary>
        [IgnoreFieldOnCompare()]
        public ContentType ContentType;

        #region Методы
        /// <summary>
        /// Получить идентификатор хранилища для логгирования
        /// </summary>
        public string GetLogId()
        {
            // For the name "Main" the result is "Main (", then the Guid in its default hyphenated
            // form, then ")". A null name formats as empty text, giving " (" followed by the Guid
            // and ")".
            return string.Format("{0} ({1})", name, id);
        }
        
        #endregion


        #region ISerializable methods

        /// <summary>
        /// Serialization constructor that the formatter calls to rebuild the struct. Each field is
        /// fetched through SerializationHelpers.GetValueOrDefault by the same key that
        /// GetObjectData writes. A field added to the struct therefore needs the same key in both
        /// places.
        /// </summary>
        public JalderiaDataCatalogInfo(SerializationInfo info, StreamingContext context)
        {
            // Assigning default first meets the rule that a struct constructor assigns every field
            // before it returns, and it starts each field at zero or null.
            this = default(JalderiaDataCatalogInfo);
            // The keys are listed once here, and that list is shared by every lookup below instead
            // of being gathered for each field.
            var enumKeys = SerializationHelpers.EnumKeys(info);
            id = SerializationHelpers.GetValueOrDefault<Guid>(info, "id", enumKeys);
            name = SerializationHelpers.GetValueOrDefault<string>(info, "name", enumKeys);
            creationTime = SerializationHelpers.GetValueOrDefault<DateTime>(info, "creationTime", enumKeys);
            modificationTime = SerializationHelpers.GetValueOrDefault<DateTime>(info, "modificationTime", enumKeys);
            state = SerializationHelpers.GetValueOrDefault<Jalderia.Base.Storage.DataCatalogState>(info, "state", enumKeys);
            Component = SerializationHelpers.GetValueOrDefault<JalderiaComponentFlag>(info, "Component", enumKeys);
            // LastSessionTime and lastSessionModificationTime are written only when they have a
            // value, so for a null value the stream has no such key at all.
            LastSessionTime = SerializationHelpers.GetValueOrDefault<DateTime?>(info, "LastSessionTime", enumKeys);
            SessionCount = SerializationHelpers.GetValueOrDefault<long>(info, "SessionCount", enumKeys);
            Size = SerializationHelpers.GetValueOrDefault<long>(info, "Size", enumKeys);
            MetadataPathname = SerializationHelpers.GetValueOrDefault<string>(info, "MetadataPathname", enumKeys);
            properties = SerializationHelpers.GetValueOrDefault<Hashtable>(info, "properties", enumKeys);
            OriginId = SerializationHelpers.GetValueOrDefault<Guid>(info, "OriginId", enumKeys);
            LineageStorages = SerializationHelpers.GetValueOrDefault<IEnumerable<LineageStorage>>(info, "LineageStorages", enumKeys);
            ArchiveCatalogList = SerializationHelpers.GetValueOrDefault<IEnumerable<ArchiveCatalog>>(info, "ArchiveCatalogList", enumKeys);
            virtualization = SerializationHelpers.GetValueOrDefault<SessionVirtualization>(info, "virtualization", enumKeys);
            storageVersion = SerializationHelpers.GetValueOrDefault<int>(info, "storageVersion", enumKeys);
            jalderiaVersion = SerializationHelpers.GetValueOrDefault<string>(info, "jalderiaVersion", enumKeys);
            checkResult = SerializationHelpers.GetValueOrDefault<CheckCode>(info, "checkResult", enumKeys);
            lastSessionModificationTime = SerializationHelpers.GetValueOrDefault<DateTime?>(info, "lastSessionModificationTime", enumKeys);
            ContentType = SerializationHelpers.GetValueOrDefault<ContentType>(info, "ContentType", enumKeys);
        }

        #region ISerializable Members

        /// <summary>
        /// Writes the fields under keys that match their names. Strings, properties and the
        /// collections go in as given, including null.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("id", id, typeof(Guid));
            info.AddValue("name", name, typeof(string));
            info.AddValue("creationTime", creationTime, typeof(DateTime));
            info.AddValue("modificationTime", modificationTime, typeof(DateTime));
            info.AddValue("state", state, typeof(Jalderia.Base.Storage.DataCatalogState));
            info.AddValue("Component", Component, typeof(JalderiaComponentFlag));
            // A null LastSessionTime is left out. A non-null one is stored as its plain DateTime
            // value, not as the nullable wrapper.
            if (LastSessionTime != null)
                info.AddValue("LastSessionTime", LastSessionTime.Value, typeof(DateTime));
            info.AddValue("SessionCount", SessionCount, typeof(long));
            info.AddValue("Size", Size, typeof(long));
            info.AddValue("MetadataPathname", MetadataPathname, typeof(string));
            info.AddValue("properties", properties, typeof(Hashtable));
            info.AddValue("OriginId", OriginId, typeof(Guid));
            // Collections are written with their declared interface type, but the object stored is
            // the actual collection instance, so its concrete class must itself be serializable.
            info.AddValue("LineageStorages", LineageStorages, typeof(IEnumerable<LineageStorage>));
            info.AddValue("ArchiveCatalogList", ArchiveCatalogList, typeof(IEnumerable<ArchiveCatalog>));
            info.AddValue("virtualization", virtualization, typeof(SessionVirtualization));
            info.AddValue("storageVersion", storageVersion, typeof(int));
            info.AddValue("jalderiaVersion", jalderiaVersion, typeof(string));
            info.AddValue("checkResult", checkResult, typeof(CheckCode));
            if (lastSessionModificationTime != null)
                info.AddValue("lastSessionModificationTime", lastSessionModificationTime.Value, typeof(DateTime));
            info.AddValue("ContentType", ContentType, typeof(ContentType));
        }
        #endregion
        #endregion

    }
}
