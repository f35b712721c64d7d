using System;

namespace Jalderia.Base.Storage {
    /// <summary>
    /// Описывает ноды данных. Значения могут быть объеденены побитовым ИЛИ.
    /// Помимо прочего тип нумерованный тип, используется в коде ввиде маски, 
    /// для сочетания ошибок при целостностном контроле.
    /// </summary>
    [Flags]
    [Serializable]
    public enum CheckCode : long 
    {

        #region <dependent of data location>

        /// <summary>
        /// Неопределено
        /// </summary>
        None = 0,

        /// <summary>
        /// Элемент не был найден в базе основного католога. 
        /// </summary>
        NotFoundAtDatabase = 1,

        /// <summary>
        /// Данные метаинформации и данные в БД отличаются
        /// </summary>
        MdtDifferentWithDataBase = 2,

        /// <summary>
        /// Ошибка записи данных
        /// </summary>
        MdtWriteAtMeduim =4,

        /// <summary>
        /// Ошибка чтения данных
        /// </summary>
        MdtReadAtMeduim = 8,

        /// <summary>
        /// Канала с блоками данных для стрима на медиуме нет
        /// </summary>
        StreamContainerNotExistAtMeduim = 16,

        /// <summary>
        /// Структура хранилища неверна.
        /// </summary>
        StructureInconsistencyAtMedium = 32,

        /// <summary>
        /// Внутренний элемент не был найден в основной базе каталога. Одним из вариантов является то,
        /// что был проверен только локальный каталог
        /// </summary>
        InnerElementNotFounAtDataBase = 64,

        /// <summary>
        /// Элемент не существует на медиуме
        /// </summary>
        InnerElementNotFoundAtMeduim = 128,

        /// <summary>
        /// элемент на хранилище не найден
        /// </summary>
        ParentElementNotFountAtMeduim = 256,

        /// <summary>
        /// When dealing with dedup blocks and not all of them are found on every storage in the storage pair
        /// </summary>
        DedupBlocksNotExist = 512,

        /// <summary>
        /// When dealing with dedup blocks and crc for block in storage is not equal
        /// </summary>
        DedupBlocksCrc = 1024,


        #endregion <dependent about data location>


        #region <streams specific>


        /// <summary>
        /// Файловая система не поддерживается в распаковщике
        /// </summary>
        NotSupportedFileSystem = 2048,

        /// <summary>
        /// Файловая система повреждена (нелечимо)
        /// </summary>
        CorruptedFileSystem = 4096,

        /// <summary>
        /// Ошибка запуска проверки файловой системы  - запустить не удалось проверяемая файловая система... 
        /// </summary>
        CheckFileSystemError = 8192,

        /// <summary>
        /// Ошибка монтирования образо, по причине того что файловую 
        /// систему нельзя смонтировать в данной среде
        /// </summary>
        StreamMountableError = 16384,
        /// <summary>
        /// StreamCRC is 1 &lt;&lt; 15, the last of the low 16 bits. The flags below continue with
        /// shifts from bit 16. Each flag must stay a single distinct bit so that combined values
        /// can be taken apart. For example, NotFoundAtDatabase | MdtReadAtMeduim is 9.
        /// </summary>
        StreamCRC = 32768,

        #endregion //<streams specific>



        /// <summary>
        /// Данные сессии или всего архива могут быть недоступны по причине того, что их невозможно смэпить в 
        /// данной системе. Система, в которой проверяестя доступность отличается с точки зрения кодировки пути.
        /// </summary>
        StorageAlienInfrastructure = 1 << 16,

        /// <summary>
        /// The shifts are evaluated as int and then widened to long, which is exact for any shift
        /// up to 30.
        /// </summary>
        StorageDedupServerUnavailiable = 1 << 17,

        StorageEncryptionKeyError = 1 << 18,


        /// <summary>
        /// Позволяет определить ошибку a database 
        /// </summary>
        DatabaseInventoryError = 1 << 19,

        /// <summary>
        /// Если какая-либо папка стрима, или элемет - должен относиться к другай 
        /// сессии. Такого быть не должно
        /// </summary>
        ParentSessionInvalid = 1 << 20,

        /// <summary>
        /// NotFoundAtMedium is bit 21, separate from NotFoundAtDatabase at bit 0, so a missing
        /// element can be reported for both places at once.
        /// </summary>
        NotFoundAtMedium = 1 << 21,

        ConstraintedElementNotFoundAtMeduim = 1 << 22,

        StreamHashMissmatch = 1 << 23,

        ParentStreamCRC = 1 << 24,

        /// <summary>
        /// SurrogateMdt is bit 25, the highest flag covered by All.
        /// </summary>
        SurrogateMdt = 1 << 25,

        /// <summary>
        /// Состояние хранилища не известно
        /// </summary>
        Undefined = 1 << 31,


        /// <summary>
        /// 0x0FFFFFFF sets bits 0 through 27. That includes every flag from NotFoundAtDatabase to
        /// SurrogateMdt, plus the unused bits 26 and 27, but not Undefined. Test with (value &amp;
        /// All) to ignore Undefined.
        /// </summary>
        All = 0x0FFFFFFF,
    }

}
