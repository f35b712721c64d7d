namespace Updater.ChannelDescription
{
    /// <summary>
    /// Decides how the updater reacts when a newer version is found.
    /// </summary>
    public enum UpdateTypes
    {
        /// <summary>
        /// Уведомление пользователя
        /// </summary>
        Notify,

        /// <summary>
        /// Автоматическое обновление, если есть лицензия
        /// </summary>
        AutoUpdateIfAllowedForAccount,

        /// <summary>
        /// Принудительное обновление
        /// </summary>
        ForceAutoUpdate
    }
}
