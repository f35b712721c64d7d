using System;


namespace Jalderia.Base.Storage
{

    /// <summary>
    /// Состояние архивного каталога.
    /// </summary>
    [Serializable]
    public enum ArchiveCatalogState
    {
        /// <summary>
        /// Не определен
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Значение по умолчанию
        /// </summary>
        Success, 

        /// <summary>
        /// Архивная сессия содержит ошибки
        /// </summary>
        Warning,

        /// <summary>
        /// Архивная сессия содержит ошибки
        /// </summary>
        Error,
        
        /// <summary>
        /// Архивная сессия помечена маркером не валидности - следствие удаления данных или обнаружения ошибок CRC
        /// </summary>
        MarkedInvalid,
    }
}
