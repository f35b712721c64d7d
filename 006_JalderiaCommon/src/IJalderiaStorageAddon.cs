using Jalderia.Common.Security;

namespace Jalderia.Common
{
    /// <summary>
    /// Генерализированный суперинтерфейс для всех аддонов.
    /// Конкретные реализации регистрируются в хранилище с помощью функции RegisterStorageAddon.
    /// </summary>
    public interface IJalderiaStorageAddon
    {
        /// <summary>
        /// Возвращает информацию об аддоне.
        /// </summary>
        JalderiaStorageAddonInfo AddonInfo
        {
            // Both getters require only the ReadOnly role.
            [AllowedRole(Permission.ReadOnly)]
            get;
        }

        /// <summary>
        /// Возвращает хранилище, ассоциированное с данным аддоном.
        /// </summary>
        IJalderiaStorage Storage
        {
            // Lets a caller get back from an addon to its storage.
            [AllowedRole(Permission.ReadOnly)]
            get;
        }
    }
}
