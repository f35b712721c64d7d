namespace Jalderia.Base.Rmb {
    /// <summary>
    /// Тип запуска RMB
    /// </summary>
    public enum RmbLaunchType
    {
        /// <summary>
        /// Использовать текущий администрирующий сервер
        /// </summary>
        UseCurrentAdminServer = 0,

        /// <summary>
        /// Использовать значение общего порта по умолчанию
        /// </summary>
        UseDefaultPort = 1,

        /// <summary>
        /// Запустить по установленному тегу хелпдеска
        /// </summary>
        HelpdeskIdentifier = 2,

        /// <summary>
        /// Использовать ISO образ
        /// </summary>
        Standalone = 3,
        CurrentAdmin = UseCurrentAdminServer,
        DefaultAdminPort = UseDefaultPort,
        SpecifiedAdmin = 4,
    }

}
