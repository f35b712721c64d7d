using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Данные для задания интервальной политики.
    /// </summary>
    [Serializable]
    public struct JalderiaBackupIntervalRule
    {
        /// <summary>
        /// Минимальный интервал срабатывания политики.
        /// </summary>
        public TimeSpan minimalInterval;

        /// <summary>
        /// Максимальный интервал срабатывания политики.
        /// </summary>
        public TimeSpan maximalInterval;
    }
}
