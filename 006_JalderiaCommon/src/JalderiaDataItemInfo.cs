using System;
using Jalderia.Base;
using System.Collections;
using ItemType = Jalderia.Base.Storage.DataItemType;
using BackupType = Jalderia.Base.Storage.BackupType;
using CheckCode = Jalderia.Base.Storage.CheckCode;

namespace Jalderia.Common
{
    /// <summary>
    /// Структура с общей информацией об объекте данных
    /// </summary>
    [Serializable]
    public struct JalderiaDataItemInfo
    {
        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        public Guid id;
        /// <summary>
        /// Идентификатор родительского объекта
        /// </summary>
        public Guid parentId;
        /// <summary>
        /// Идентификатор сессии
        /// </summary>
        public Guid sessionId;
        /// <summary>
        /// Тип объекта
        /// </summary>
        public ItemType type;
        /// <summary>
        /// Имя объекта
        /// </summary>
        public string name;
        /// <summary>
        /// Иерархический путь к объекту
        /// </summary>
        public string[] path;
        /// <summary>
        /// Время создания
        /// </summary>
        public DateTime creationTime;
        /// <summary>
        /// Время завершения
        /// </summary>
        public DateTime completionTime;
        /// <summary>
        /// Завершен ли объект
        /// </summary>
        public bool completed;
        /// <summary>
        /// Атрибуты объекта
        /// </summary>
        public Hashtable properties;
        /// <summary>
        /// Заархивирован ли объект
        /// </summary>
        [IgnoreFieldOnCompare()]
        [Obsolete]
        public bool archived;
        /// <summary>
        /// Заметен ли объект
        /// </summary>
        public bool buried;
        /// <summary>
        /// Вид резервной копии
        /// </summary>
        public BackupType BackupType;
        /// <summary>
        /// Размер объекта
        /// </summary>
        [IgnoreFieldOnCompare()]
        public long Size;
        /// <summary>
        /// Путь к файлу в хранилище содержащего метаданные объекта
        /// </summary>
        [IgnoreFieldOnCompare()]
        public string MetadataPathname;
        /// <summary>
        /// Список id вложенных объектов
        /// </summary>
        [IgnoreFieldOnCompare()]
        public Guid[] MetadataInnerStreams;
        /// <summary>
        /// Результат проверки хранилища
        /// </summary>
        [IgnoreFieldOnCompare()]
        public CheckCode CheckResult;

        /// <summary>
        /// Получить идентификатор объекта для логгирования
        /// </summary>
        public string GetLogId()
        {
            // Format is "name (id)".
            return string.Format("{0} ({1})", name, id);
        }
    }
}
