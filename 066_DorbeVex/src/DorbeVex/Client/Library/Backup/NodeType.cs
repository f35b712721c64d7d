using System.Security.Cryptography;
using DorbeVex.Client.Library.Exceptions;
using DorbeVex.Client.Library.Core.FileSystem;
using DorbeVex.Library.Core;

namespace DorbeVex.Client.Library.Backup
{
    /// <summary>
    /// Типы элементов, использующихся в дереве источников данных для резервного копирования в режиме онлайн.
    /// </summary>
    public enum NodeType
    {
        /// <summary>
        /// Файл.
        /// </summary>
        File,
        /// <summary>
        /// Папка.
        /// </summary>
        Folder,
        /// <summary>
        /// Диск (локальный или сетевой).
        /// </summary>
        Drive,
        /// <summary>
        /// Компьютер.
        /// </summary>
        Computer,
        /// <summary>
        /// Папка в удаленном хранилище резервных копий.
        /// </summary>
        Storage
    }
}
