using System;


namespace Jalderia.Base.Storage
{
    /// <summary>
    /// Перечисление типов контента.
    /// </summary>
    [Serializable]
    public enum ContentType : uint
    {
        /// <summary>
        /// Тип контента не определен.
        /// </summary>
        Unknown = 0x0,
        
        /// <summary>
        /// Контент - клиентская машина (ПК).
        /// </summary>
        PhysicalMachine = 0x1,

        /// <summary>
        /// Контент - esx-виртуальная машина.
        /// </summary>
        EsxVirtualMachine = 0x2,

        /// <summary>
        /// Микрософт-виртуальная машина.
        /// </summary>
        HyperVVirtualMachine = 0x3,

        /// <summary>
        /// Конфигурация гипервизора - настроки хоста.
        /// </summary>
        EsxHostConfiguration = 0x4,
    }
}
