using System;
using Jalderia.Base;
using System.Runtime.Serialization;
using System.Collections;
using System.Collections.Generic;
using Jalderia.Base.Storage.Hash;
using Jalderia.Base.Storage;
using Jalderia.Common;
using Jalderia.Base.VMware;

namespace Jalderia.Common
{
    /// <summary>
    /// One file of a data stream container, with its logical path, size and physical location.
    /// </summary>
    [Serializable]
    public class DataStreamFile
    {
        public string Pathname;
        public long Size;
        public string PhysicalPath;
    }

    /// <summary>
    /// Parameters of a single ESX disk.
    /// </summary>
    [Serializable]    
    public struct JalderiaEsxDataDiskParams
    {
        public string diskUuid;
        public EsxDiskControllerType controllerType;
        public int controllerBusNumber;
        public int diskUnitNumber;
        public long cylinders;
        public int heads;
        public int sectors;

        /// <summary>
        /// OptionalField lets data that lacks these fields deserialize, with the fields left at
        /// their defaults.
        /// </summary>
        [OptionalField()]
        public Guid bitmapStreamId;
        
        [OptionalField()]
        public long bitmapBlockSize;

        [OptionalField()]
        public BackupMethod backupMethod;

        /// <summary>
        /// Compares all ten fields. diskUuid uses string equality, which is case-sensitive.
        /// </summary>
        public static bool operator ==(JalderiaEsxDataDiskParams left, JalderiaEsxDataDiskParams right)
        {
            return left.backupMethod == right.backupMethod &&
                left.bitmapBlockSize == right.bitmapBlockSize &&
                left.controllerBusNumber == right.controllerBusNumber &&
                left.cylinders == right.cylinders &&
                left.diskUnitNumber == right.diskUnitNumber &&
                left.heads == right.heads &&
                left.sectors == right.sectors &&
                left.bitmapStreamId == right.bitmapStreamId &&
                left.controllerType == right.controllerType &&
                left.diskUuid == right.diskUuid;
        }
        public static bool operator !=(JalderiaEsxDataDiskParams left, JalderiaEsxDataDiskParams right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Equals agrees with ==. GetHashCode is not overridden, so it is not derived from these
        /// fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (!(obj is JalderiaEsxDataDiskParams))
            {
                return false;
            }

            var a = this;
            var b = (JalderiaEsxDataDiskParams)obj;

            return a == b;
        }
    }

    /// <summary>
    /// Структура с общей информацией о потоке данных содержимого сессии
    /// </summary>
    [Serializable]
    public struct JalderiaDataStreamInfo
    {
        /// <summary>
        /// Идентификатор потока
        /// </summary>
        public Guid id;
        /// <summary>
        /// Идентификатор родительского объекта
        /// </summary>
        public Guid parentId;
        /// <summary>
        /// Идентификатор объекта которому принадлежит поток
        /// </summary>
        public Guid itemId;
        /// <summary>
        /// Наименование объекта
        /// </summary>
        public string name;
        /// <summary>
        /// Тип потока
        /// </summary>
        public DataStreamType type;
        /// <summary>
        /// Время создания
        /// </summary>
        public DateTime creationTime;
        /// <summary>
        /// Время завершения
        /// </summary>
        public DateTime completionTime;
        /// <summary>
        /// Завершен ли
        /// </summary>
        public bool completed;
        /// <summary>
        /// Время создания контейнера данных
        /// </summary>
        public DateTime containerCreationTime;
        /// <summary>
        /// Существует ли контейнер данных
        /// </summary>
        public bool hasContainer;
        /// <summary>
        /// Тип контейнера данных
        /// </summary>
        public DataContainerType containerType;
        /// <summary>
        /// Атрибуты
        /// </summary>
        public Hashtable properties;
        /// <summary>
        /// Было ли заархивировано
        /// </summary>
        [IgnoreFieldOnCompare()]
        [Obsolete] 
        public bool archived;
        /// <summary>
        /// Поток данных без возможности объединения
        /// </summary>
        public bool unmergeable;
        /// <summary>
        /// Размер
        /// </summary>
        public long Size;
        /// <summary>
        /// Путь к контейнеру с метаданными
        /// </summary>
        [IgnoreFieldOnCompare()]
        public string MetadataPathName;
        /// <summary>
        /// Список путей к файлам контейнера данных
        /// </summary>
        [IgnoreFieldOnCompare()]
        public IEnumerable<string> FilePathNames;
        /// <summary>
        /// Список блоков для обновления данных
        /// </summary>
        public Hash Hash;

        /// <summary>
        /// Получить идентификатор для логгирования
        /// </summary>
        public string GetLogId()
        {
            // Format is "name (id)".
            return string.Format("{0} ({1})", name, id);
        }
    }
}
