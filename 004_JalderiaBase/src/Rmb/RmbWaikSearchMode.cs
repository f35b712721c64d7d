namespace Jalderia.Base.Rmb {
    /// <summary>
    /// Поиск WAIK на клиенте
    /// </summary>
    public enum RmbWaikSearchMode {
        /// <summary>
        /// Нет дополнительного поиска
        /// </summary>
        No, 

        /// <summary>
        /// Если не нашли в параметр WaikPath, ищем по умолчанию
        /// </summary>
        Yes, 

        /// <summary>
        /// Всегда ищем по умолчанию
        /// </summary>
        Force
    }
}
